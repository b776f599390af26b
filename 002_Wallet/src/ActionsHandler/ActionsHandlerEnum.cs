/*
 * Enumerates action keys starting at DefaultNone = 0, so default(ActionsHandlerEnum) is
 * DefaultNone; members through RewardDetail share names and numbers with NotificationActionEnum.
 */
namespace Wallet.ActionsHandler
{
    public enum ActionsHandlerEnum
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
        RewardDetail,
        //General custom key
        Url,
        UrlBrowser,
        HomeTopMenu,
        Profile,
        MenuPage
    }
}
