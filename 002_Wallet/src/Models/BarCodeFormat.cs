/*
 * Lists two code formats, with QR_CODE as 0 and BAR_CODE as 1.
 */
namespace Wallet.Models
{
	public enum BarCodeFormat
	{
		QR_CODE,
		BAR_CODE
	}
}
