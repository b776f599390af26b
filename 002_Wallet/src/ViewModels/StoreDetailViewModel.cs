/*
 * Loads a brand's stores for the store detail page and orders them by distance from the user when
 * a location can be found. PopulateData needs BrandCode set; it fetches the stores, computes
 * distances, sorts them, then asks the view to refresh. Distance follows a convention that the
 * sorting and NearestStore rely on: -1 means no location, Double.MaxValue marks a store without
 * coordinates, and 0 puts a store in the address-ordered group. Call and map gestures from cells
 * are passed straight to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Wallet.Views;
using System.Globalization;
using Wallet.Utils;
using Wallet.Models;
using Wallet.Models.Network.Base;
using Wallet.Helpers;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using Plugin.SimpleLogger;
using Wallet.Models.Network;

namespace Wallet.ViewModels
{
	public class StoreDetailViewModel : HeaderBasePageViewModel<IStoreDetailView>
	{
		/// <summary>
		/// Returns the first store with a non-negative distance in list order. After sorting by
		/// distance this is the nearest one; when every distance is -1 it is null.
		/// </summary>
		public StoreItemModel NearestStore
		{
			get { return BrandDetail.StoreItemModels.FirstOrDefault(x => x.Distance >= 0); }
		}

		public string BrandCode { get; set; }
		public string BrandName { get; set; }

		public GetStoreDetailResponse BrandDetail { get; set; }

		public async Task PopulateData()
		{
			try
			{
				BrandDetail = await WalletService.GetStoreDetail(BrandCode);
				if (BrandDetail == null || BrandDetail.StoreItemModels == null)
				{
					View.DisplayLoadError(Errors.StoreDetailNoInfoFound());
					return;
				}
				if (LocationHelper.IsLocationAvailable())
				{
					await CalculateStoreDistances(BrandDetail.StoreItemModels);
					// Example: distances 5, 0 and 2 become 2 and 5, followed by the 0-distance
					// store. Stores at Double.MaxValue count as positive, so they come after all
					// measured distances but before the 0 group.
					if (BrandDetail.StoreItemModels.FirstOrDefault(x => x.Distance > 0) != null)
					{
						BrandDetail.StoreItemModels = BrandDetail.StoreItemModels.Where(x => x.Distance > 0).OrderBy(x => x.Distance).Concat(BrandDetail.StoreItemModels.Where(x => x.Distance == 0).OrderBy(x => x.Address.Text)).ToList();
					}
					else
					{
						BrandDetail.StoreItemModels = BrandDetail.StoreItemModels.OrderBy(x => x.Address.Text).ToList();
					}
				}
				else
				{
					// Without location services every store is marked -1 and listed by address, so
					// NearestStore returns null.
					foreach (StoreItemModel storeItem in BrandDetail.StoreItemModels)
					{
						storeItem.Distance = -1;
					}
					BrandDetail.StoreItemModels = BrandDetail.StoreItemModels.OrderBy(y => y.Address.Text).ToList();
				}
				View.UpdateUI();
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}

		}

		private async Task CalculateStoreDistances(IList<StoreItemModel> storeItemModels)
		{
			try
			{
				// The app's stored location is reused; only when it is null is a new one
				// requested, and that result is stored on the app for later use.
				Position currentLoc = App.Instance.CurrentLocation ?? (App.Instance.CurrentLocation = await GetLocationAsync());
				if (currentLoc != null)
				{
					foreach (StoreItemModel storeItem in storeItemModels)
					{
						if (storeItem.Position != null && !string.IsNullOrEmpty(storeItem.Position.Text))
						{
							// Position text is expected as "latitude,longitude" and is parsed with
							// the invariant culture, so a dot decimal separator works under every
							// device locale.
							string[] position = storeItem.Position.Text.Split(',');
							var storeLoc = new Position()
							{
								Latitude = float.Parse(position[0].Trim(), CultureInfo.InvariantCulture),
								Longitude = float.Parse(position[1].Trim(), CultureInfo.InvariantCulture)
							};
							storeItem.Distance = LocationHelper.distanceBetween2Positons(currentLoc, storeLoc);
						}
						else
						{
							storeItem.Distance = Double.MaxValue;
						}
					}
				}
				else
				{
					foreach (StoreItemModel storeItem in storeItemModels)
					{
						storeItem.Distance = -1;
					}
				}
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
				// Any failure, including a malformed coordinate string, resets every store to -1,
				// so the caller sorts by address instead of using partial distances.
				foreach (StoreItemModel storeItem in storeItemModels)
				{
					storeItem.Distance = -1;
				}
				CrossSimpleLogger.Current.Error("Failed to calculate distance", ex);
			}
		}

		public void HandleCallNearestButton()
		{
			// The null-conditional chain passes null to MakeCall when there is no nearest store or
			// it has no phone.
			View.MakeCall(NearestStore?.Phone?.Text);
		}

		#region ViewCell gestures
		public void HandleCellCallPressed(string number)
		{
			View.MakeCall(number);

		}
		public void HandleCellDistancePressed(string address, string positionString)
		{
			View.OpenMapPageAsync(address, positionString);
		}
		#endregion

		public void ShowPopupMessage(string msg)
		{
			View.ShowPopupMessage(msg);
		}
	}
}
