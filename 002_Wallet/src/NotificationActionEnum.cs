/*
 * Lists notification actions from DefaultNone = 0 to RewardDetail = 14; each name and number
 * matches one of the first fifteen ActionsHandlerEnum members.
 */
namespace Wallet
{
    public enum NotificationActionEnum
    {
        DefaultNone = 0,
        Message,
        Voucher,
        BrandsNews,
        MyAccount,
        AccountNotification,
        WebView,
        Login,
        SignUp,
        ForgetPassword,
        News,
        AllRewards,
        FindUs,
        MyVouchers,
        RewardDetail
    }
}
