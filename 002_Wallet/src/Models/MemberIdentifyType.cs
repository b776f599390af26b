/*
 * Lists three member identifier kinds, numbered implicitly from CUSTOMER_NUMBER = 0.
 */
namespace Wallet.Models
{
    public enum MemberIdentifyType
    {
        CUSTOMER_NUMBER,
        MEMBER_NUMBER,
        OTC_IDENTIFIER
    }
}
