/*
 * Loads one brand's detail record for a detail page and passes navigation requests on to the view.
 * PopulateData needs BrandCode set first. On success it stores the first returned item in
 * BrandDetail before asking the view to bind, so the view reads that property. Exceptions go to
 * the app-wide exception report and are not rethrown.
 */
using System;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using Wallet.Views;

namespace Wallet.ViewModels
{
	public class BrandDetailViewModel : HeaderBasePageViewModel<IBrandDetailView>
	{

		public String BrandName { get; set; }
		public String BrandCode { get; set; }

		public BrandDetailResponse BrandDetail { get; set; }

		public async Task PopulateData()
		{
			try
			{
				var brandResult = await WalletService.GetBrandDetail(BrandCode);
				// Only the first element of the result is used; a null or empty list falls through
				// to the no-store error.
				if (brandResult != null && brandResult.Count > 0)
				{ 
					BrandDetail = brandResult[0];
					View.BindingUIData();
					return;
				}
				View.DisplayLoadError(Errors.NoStoreFound());
			}
			catch (Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
		}

		public async Task LoadNewsAndPromotionsAsync(string brandCode)
		{
			await View.ShowNewsAndPromotionsAsync(brandCode);
		}

		public async Task LoadStoreLocationsAsync(string brandCode, string brandName)
		{
			await View.ShowStoreLocationsAsync(brandCode, brandName);
		}
	}
}
