/*
 * Holds the view model paired with the member-card login page; it adds nothing to
 * HeaderBasePageViewModel.
 */
using Wallet.ViewModels;
using Wallet.Models;
using Xamarin.Forms;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models.Network.Requests;
using Wallet.Scenes.Login;
using Wallet.Utils;

namespace Wallet.Scenes.LoginWithMemberCard
{
    public class LoginWithMemberCardViewModel : HeaderBasePageViewModel<ILoginWithMemberCardView>
    {
    }
}
