namespace Wallet.Models
{
	/// <summary>
	/// A voucher row as a test cell binds it: its name and image.
	/// </summary>
	public class VoucherDataModelPOCO
	{
		public string VoucherName { get; set; }
		public string Image { get; set; }
	}
}
