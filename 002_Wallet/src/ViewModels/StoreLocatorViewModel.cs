/*
 * Reuses the brand list page, but on selection opens the view's detail page for the chosen brand
 * through GetStoreDetail; items that are not BrandInfo are ignored.
 */
using System;
using Xamarin.Forms;
using Wallet.Views;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Models.Network.Base;
using Plugin.Geolocator.Abstractions;

namespace Wallet.ViewModels
{
	public class StoreLocatorViewModel : BrandsPageViewModel
	{
		public override void BrandSelectedHandler(object sender, object item)
		{
			BrandInfo brand = item as BrandInfo;
			if (brand != null)
			{
				GetStoreDetail(brand.BrandCode, brand.BrandName);
			}
		}

		public async void GetStoreDetail(string brandCode, string brandName)
		{
			await View.ShowDetailPageAsync(brandCode, brandName);
		}
	}
}
