/*
 * Lists two ways to open web content, with WEB_VIEW as 0 and BROWSER as 1.
 */
namespace Wallet.Models
{
	public enum WebAction
	{
		WEB_VIEW,
		BROWSER
	}
}
