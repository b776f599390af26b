/*
 * NONE is -1 and USED is 0, so default(VoucherStatus) is USED rather than NONE.
 */
namespace Wallet.Models
{
	public enum VoucherStatus
	{
		NONE = -1,
		USED = 0,
		COLLECTED = 1,
		PRINTED = 2,
		CANCELLED = 3,
		EXPIRED = 4,
		APPROVED = 5,
		REDEEM = 6,
		CREATED = 7,
		NONUTILIZED = 8
    }
}
