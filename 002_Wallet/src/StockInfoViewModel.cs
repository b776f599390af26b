/*
 * Takes a photo capped at 480 pixels on its longer side and passes its path to the view. A failed
 * capture, or one that returns no file, shows a load error built from an empty Error.
 */
using System;
using System.IO;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Wallet.Models.Network;

namespace Wallet
{
	public class StockInfoViewModel : ViewModels.HeaderBasePageViewModel<IStockInfoView>
	{
        public async void TakeAPictureAsync()
        {
            MediaFile file = null;
            try
            {
            file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                MaxWidthHeight = 480,
                
            });
            }
            catch (Exception)
            {
                file = null;
            }

            if (file != null)
            {
               View.TakeAPictureFinished(file.Path);  
            }
            else{
                View.DisplayLoadError(new Error());
            }
        }
	}
}
