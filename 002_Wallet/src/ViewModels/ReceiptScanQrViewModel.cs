/*
 * Sends captured image data to the QR receipt scan service and hands the response to the view. API
 * errors are turned into an error code for View.OnFailure, and other exceptions go to the app
 * exception report. The loading indicator is hidden afterwards in all three cases.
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
using Refit;

namespace Wallet.ViewModels
{
    public class ReceiptScanQrViewModel : HeaderBasePageViewModel<IReceiptScanQrView>
    {
		public async void ScanQrReceiptAsync(string imageData)
		{ 
			View.ShowLoading(true, "Scaning QR receipt...");
			try
			{ 
				UploadReceiptResponse response = await WalletService.ScanQrReceipt(imageData);
				View.ScanQrReceiptFinishedHandler(response);
			}
			catch(ApiException ex)
			{
				View.OnFailure(WalletService.GetErrorCode(ex));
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
