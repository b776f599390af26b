/*
 * Holds upper-case voucher type strings. FullyUtilized is FULLYUTILIZED with no underscore, and
 * REDEEM, USED, EXPIRED, COLLECTED and NONE match VoucherStatus member names.
 */
namespace Wallet.Models
{
    public struct VoucherType
    {
        public const string Redeem = "REDEEM";
        public const string Active = "ACTIVE";
        public const string Used = "USED";
        public const string Expired = "EXPIRED";
        public const string Collected = "COLLECTED";
        public const string FullyUtilized = "FULLYUTILIZED";
        public const string None = "NONE";
    }
}
