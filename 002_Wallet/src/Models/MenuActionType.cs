/*
 * Declares two menu action kinds, with DisplayPage as 0 and DirectAction as 1.
 */
namespace Wallet.Models {
	public enum MenuActionType
	{
		DisplayPage,
		DirectAction
	}
}
