/*
 * Holds membership tier names as string constants whose values equal their names.
 */
namespace Wallet
{
    using Wallet.Helpers;

    public struct MembershipType
    {
        public const string Silver = "Silver";
        public const string Gold = "Gold";
        public const string Premium = "Premium";
    }
}
