using Wallet.ViewModels;
using Wallet.Services;
using Wallet.Models.Network.Response;
using Wallet.Models;
using Wallet.Resx;
using Xamarin.Forms;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models.Network.Requests;
using Wallet.Scenes.Login;
using Wallet.Scenes.DebitCardInfo;
using Wallet.Services.AnalyticsService;
using Wallet.Scenes.UploadProfileImage;
using static Wallet.Models.Network.Response.AccountInfoResponse;
using Wallet.Utils;
using Wallet.ViewModels.DebitCardInfo;

namespace Wallet.Scenes.LoginWithMemberCard
{
    /// <summary>
    /// View model for the member-card login page. It declares no members, so all its behaviour
    /// comes from HeaderBasePageViewModel.
    /// </summary>
    public class LoginWithMemberCardViewModel : HeaderBasePageViewModel<ILoginWithMemberCardView>
    {
    }
}
