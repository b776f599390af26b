/*
 * Empty view model for the profile page; all of its behaviour comes from HeaderBasePageViewModel,
 * typed to the IMyProfileView that MyProfilePage returns.
 */
using Wallet.Utils;
using System.Resources;
using Wallet.ViewModels;
using Wallet.Models;
using ZXing.Net.Mobile.Forms;
using Wallet.Views.Customize;

using Xamarin.Forms;
using Plugin.Messaging;

using Wallet.Scenes.Landing;
using Wallet.Helpers;
using WelcomeNavigationPage = Xamarin.Forms.NavigationPage;

namespace Wallet.Scenes.MyProfile
{
    public class MyProfileViewModel : HeaderBasePageViewModel<IMyProfileView>
    {
        public MyProfileViewModel()
        {
        }
    }
}
