/*
 * Uploads captured receipt image data and passes the response to the view's finish handler. Any
 * exception is sent to the app exception report, so the handler is skipped on failure, and the
 * loading indicator is hidden afterwards either way.
 */
using Wallet.Views;
using System;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Helpers;
using Xamarin.Forms;
using Wallet.Views.Custom;
using XLabs;
using Wallet.Models;
using Xamarin.Essentials;

namespace Wallet.ViewModels
{
    public class ReceiptUploadViewModel : HeaderBasePageViewModel<IReceiptUploadView>
{
		public async void UploadReceiptAsync(string imageData)
		{ 
			View.ShowLoading(true, "Uploading receipt...");
			try
			{ 
				UploadReceiptResponse response = await WalletService.UploadReceipt(imageData);
				View.UploadReceiptFinishedHandler(response);
			}
			catch(Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoading(false);
		}
	}
}
