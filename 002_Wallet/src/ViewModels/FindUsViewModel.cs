/*
 * Loads brand and store-locator data for a find-us screen and passes cell taps on to the view.
 * GetBrandsAsync fills brandsItems from the local cache. GetSearchStoreLocator finds a device
 * position, queries the wallet service and replaces storeLocatorItems. Both then ask the view to
 * redraw, and the view reads the data back through BrandsItem, StoreLocatorItems and NearestStore.
 * The handle methods only forward their arguments to the matching view call. A failure in either
 * loader is written to the shared exception report and sent, and nothing is shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Utils;

namespace Wallet.ViewModels
{
	public class FindUsViewModel : HeaderBasePageViewModel<IFindUsView>
	{
		private IList<BrandInfo> brandsItems;
		/// <summary>
		/// Starts as an empty list so that NearestStore and StoreLocatorItems can be read before
		/// any search has run.
		/// </summary>
		private IList<StoreItemModel> storeLocatorItems = new List<StoreItemModel>();

		public StoreItemModel NearestStore
		{
			// Takes the first item in list order whose Distance is zero or more, not the smallest
			// one. It gives null if the list is empty or every Distance is negative.
			get { return StoreLocatorItems.FirstOrDefault(x => x.Distance >= 0); }
		}

		public GetStoreDetailResponse BrandDetail { get; set; }

		public IList<BrandInfo> BrandsItem
		{
			get { return brandsItems; }
		}
		public IList<StoreItemModel> StoreLocatorItems
		{
			get { return storeLocatorItems; }
		}

		public async Task GetBrandsAsync()
		{
			try
			{
				brandsItems = await LocalCache.GetInstance().GetBrands();
				this.View.UpdateBrands();
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
		}

		public async Task GetSearchStoreLocator(string searchValue, string brandCode)
		{
			try
			{
				var currentLocation = App.Instance.CurrentLocation;

				// The cached App location is used even when location access is off. A fresh
				// position is fetched and cached only when access is available and nothing is
				// cached yet.
				if (Helpers.LocationHelper.IsLocationAvailable())
				{
					currentLocation = App.Instance.CurrentLocation ?? (App.Instance.CurrentLocation = await GetLocationAsync());
				}

				if (currentLocation == null)
				{
					this.View.ShowLoadingScreen(false);
					this.View.ShowEmptyData();
					return;
				}

				storeLocatorItems = await WalletService.GetSearchLocator(searchValue, brandCode, currentLocation);

				if (storeLocatorItems == null || storeLocatorItems.Count == 0)
				{
					this.View.ShowLoadingScreen(false);
					this.View.DisplayLoadError(Errors.StoreDetailNoInfoFound());
				}
				else
				{
					this.View.UpdateAll();
				}
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
		}

		public void HandleCallNearestButton()
		{
		}

		public void HandleCellCallPressed(string address, string number)
		{
            View.MakeCall(address, number);
		}

		public void HandleCellDistancePressed(string address, string positionString, string brandName)
		{
			View.OpenMapPageAsync(address, positionString, brandName);
		}

        public void HandleCellMoveMap(string address, string positionString, string brandName)
        {
            View.MoveToStoreAsync(address, positionString, brandName);
        }

		public void ShowStoreInfo(StoreItemModel item)
		{
			this.View.ShowStoreInfo(item);
		}

		public void ShowPopupMessage(string msg)
		{
			View.ShowPopupMessage(msg, null, null, "", "");
		}

		public void OpenFindUsDetailPage(StoreItemModel item)
		{
			View.OpenFindUsDetailPage(item);
		}
	}
}
