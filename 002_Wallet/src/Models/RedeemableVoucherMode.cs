/*
 * Declares three explicit layout modes for redeemable vouchers, numbered 0 to 2.
 */
namespace Wallet.Models
{
    public enum RedeemableVoucherMode
    {
        THE_SAME_LIST_VOUCHER_MODE = 0,
        FULL_WIDTH_GARVOLIA = 1,
        SQUARE_LIKE_FEATURE = 2
    }
}
