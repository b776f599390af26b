/*
 * Pairs a display string with a value string in a struct with mutable public fields.
 */
namespace Wallet.Models
{
	using Wallet.Helpers;
	using Xamarin.Forms;

	public struct ListItem
	{
		public string Display;
		public string Value;
	}
}
