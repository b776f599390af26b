namespace Wallet.Models
{
	/// <summary>
	/// A page that opens from a menu entry. With ShowMenuButton it replaces the detail page and
	/// keeps the menu; otherwise it is pushed over it.
	/// </summary>
	public class MenuChildPage
	{
		public string Id { get; set; }
		public bool ShowMenuButton { get; set; }
	}
}
