using Wallet.Utils;
using System.Resources;
using Wallet.Resources;
using Wallet.ViewModels;
using Wallet.Session;
using Wallet.Models;
using ZXing.Net.Mobile.Forms;
using Wallet.WalletMockup;
using Wallet.DataAccess;
using Wallet.DataAccess.Servers.Wallet;
using Wallet.Cells;
using Wallet.Scenes.EditProfile;
using Wallet.Views.Customize;
using Wallet.Scenes.Placeholders;

using Wallet.Utils.Helpers;
using Xamarin.Forms;
using Plugin.Messaging;

using Wallet.Scenes.KYC.Forms;
using Wallet.Scenes.Landing;
using Wallet.Scenes.Wallet;
using Wallet.Controllers;
using Wallet.Helpers;
using Wallet.Services;
using Wallet.Scenes.Help;
using WelcomeNavigationPage = Xamarin.Forms.NavigationPage;

namespace Wallet.Scenes.MyProfile
{
    /// <summary>
    /// Adds nothing to HeaderBasePageViewModel. It exists only to bind the base view model to
    /// IMyProfileView as this page's generic argument.
    /// </summary>
    public class MyProfileViewModel : HeaderBasePageViewModel<IMyProfileView>
    {
        public MyProfileViewModel()
        {
        }
    }
}
