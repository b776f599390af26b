namespace Wallet.Models
{
	// Specify options for voucher number display the voucher number
	public enum DisplayVoucherNumberType
	{
		/// <summary>
		/// NO_DISPLAY is 0, so an unset value hides the number.
		/// </summary>
		NO_DISPLAY, // Not show voucher number
		BOTTOM, // Show in bottom of the voucher as fixed text
		SHOW_POPUP // Show by clicking action
	}
}
