/*
 * A NewsAndPromotionsPage variant that flags its view model as mobile-exclusive and loads data
 * each time it appears. It shows a loading screen during the load and then logs the page view.
 */
using Wallet.Helpers;

namespace Wallet.Views
{
    public class MobileExclusivesPage : NewsAndPromotionsPage
    {
        protected override string pageId
        {
            get
            {
                return "MobileExclusivesPage";
            }
        }

        protected override bool ShouldShowTopRightButton()
        {
            return true;
        }

        protected override async void OnAppearing()
        {
            ShowLoadingScreen(true, Message.LoadingMobileEx);
            viewModel.IsMobileExclusive = true;
            await viewModel.InitializeData();
            ShowLoadingScreen(false);

            Utils.MyAnalyticsManager.TrackingPage(pageId);
        }
    }
}
