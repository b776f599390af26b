/*
 * Lists brands as BrandsPage does, but with a StoreLocatorViewModel, and opens a StoreDetailPage
 * for a chosen brand once location permission is granted.
 */
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.ViewModels;

namespace Wallet.Views
{
    public class StoreLocatorPage : BrandsPage
    {
        protected override string pageId => "StoreLocatorPage";

        public StoreLocatorPage()
        {
            viewModel = new StoreLocatorViewModel();
            viewModel.BindView(GetMvvmView());
        }

        public override async Task ShowDetailPageAsync(string brandCode, string brandName)
        {
            if (string.IsNullOrWhiteSpace(brandCode) == false)
            {
                //if gps is turned off, stop here
                if (Hardware.IsGrantedLocationPermission(async (isGranted) =>
                {
                    if (isGranted)
                        await OpenPageAsync(new StoreDetailPage(brandCode, brandName));
                }))
                {
                    await OpenPageAsync(new StoreDetailPage(brandCode, brandName));
                }
            }
        }
    }
}
