/*
 * Request payload that pairs a member number with a profile token.
 */
namespace Wallet
{
    public class MemberTransactionBody
    {
        public string MemberNumber { get; set; }
        public string ProfileToken { get; set; }
    }
}
