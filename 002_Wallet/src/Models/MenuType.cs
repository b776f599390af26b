/*
 * Lists five menu kinds numbered from MENU_STANDARD = 0 to MENU_INTERNAL = 4.
 */
namespace Wallet.Models
{
	public enum MenuType
	{
		MENU_STANDARD,
		MENU_CUSTOM,
		MENU_HEADER,
		MENU_HTML_CONTENT,
		MENU_INTERNAL
	}
}
