/*
 * Specializes the account profile view for a demo: it hands the parent page and page id straight
 * to the base view, answers false from ShouldShowChildren14, and supplies a DemoProfileViewModel
 * as its profile view model.
 */
using Wallet.Models;
using Wallet.Models.JsonModels;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Helpers;
using Xamarin.Forms;
using Wallet.Scenes.MyAccount;
using Wallet.Models.Network;

namespace Wallet.Views.Pages
{
    public class DemoProfileView : MyAccountProfileView
    {
        public DemoProfileView(MyAccountPage parent, string pageId) : base(parent, pageId)
        {
        }

        public override bool ShouldShowChildren14()
        {
            return false;
        }

        protected override ProfileViewModel CreateProfileViewModel()
        {
            return new DemoProfileViewModel();
        }
    }
}
