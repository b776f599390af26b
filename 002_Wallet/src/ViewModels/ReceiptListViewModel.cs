/*
 * Fetches the user's receipt list from the wallet service while the view shows a loading screen,
 * and passes popup messages to the view. When the request throws, GetReceiptListAsync reports the
 * exception and returns null, so callers must handle a null list.
 */
using Wallet.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    public class ReceiptListViewModel : HeaderBasePageViewModel<IReceiptListView>
	{
		public ReceiptListViewModel()
		{
		}
		/// <summary>
		/// Returns four fixed sample receipts dated today: one approved with amount 100 and three
		/// pending with amount 0, one of which has no image name.
		/// </summary>
		private IList<ReceiptResponse> MockyReceipts()
		{ 
			return new List<ReceiptResponse>{ 
				new ReceiptResponse { Amount = 100, ReceiptCaptureDate = DateTime.Today, ReceiptStatus = "Approved", ImageName = "cropped-19782488.jpg" },
				new ReceiptResponse { Amount = 0, ReceiptCaptureDate = DateTime.Today, ReceiptStatus = "Pending", ImageName = "ABC.jpg" },
				new ReceiptResponse { Amount = 0, ReceiptCaptureDate = DateTime.Today, ReceiptStatus = "Pending", ImageName = "Xyz.jpg" },
				new ReceiptResponse { Amount = 0, ReceiptCaptureDate = DateTime.Today, ReceiptStatus = "Pending" }
			};
		}

		public async Task<IList<ReceiptResponse>> GetReceiptListAsync()
		{
			IList<ReceiptResponse> result = null;
			try
			{
				View.ShowLoadingScreen(true, "Loading receipts...");
				result = await WalletService.GetReceipts();
			}
			catch(Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			// Reached after both success and failure, so the loading screen is hidden in both
			// cases.
			View.ShowLoadingScreen(false);
			return result;
		}

		public void ShowPopupMessage(string msg)
		{
			View.ShowPopupMessage(msg);
		}

}
}
