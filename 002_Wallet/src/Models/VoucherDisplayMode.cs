/*
 * Declares four voucher display modes with explicit values from FLIPPING = 0 through SQUARE_V2 =
 * 3.
 */
namespace Wallet.Models
{
	public enum VoucherDisplayMode
	{
		FLIPPING = 0,

		FULL = 1,

        FULL_WIDTH = 2,

        SQUARE_V2 = 3,
	}
}
