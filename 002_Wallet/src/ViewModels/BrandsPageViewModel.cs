/*
 * Supplies the brand list to a brand page. It starts from the app-wide brand list and replaces it
 * with the list from LocalCache when GetBrands runs. Selecting a brand asks the view to open its
 * detail page, and subclasses can override that handler.
 */
using System;

using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Xamarin.Forms;
using Wallet.Models;
using System.Collections.Generic;
using Xamarin.CustomControls;
using Wallet.Utils;
using Wallet.Views;

namespace Wallet.ViewModels
{
	public class BrandsPageViewModel : HeaderBasePageViewModel<IBrandsPageView>
	{
		private IList<BrandInfo> brandsItems = App.Instance.BrandsItems;
		public IList<BrandInfo> BrandsItem
		{
			get
			{
				return brandsItems;
			}
		}

		public virtual void BrandSelectedHandler(object sender, object item)
		{
			BrandInfo brand = item as BrandInfo;
			if (brand != null)
			{
				View.ShowDetailPageAsync(brand.BrandCode, brand.BrandName);
			}
		}
		public async void GetBrands()
		{ 
			try
			{
				brandsItems = await LocalCache.GetInstance().GetBrands();
				View.ReloadData();
			}
			catch(Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			// Runs after both a successful load and a reported failure, so the loading screen is
			// hidden either way.
			View.ShowLoadingScreen(false);
		}
	}
}
