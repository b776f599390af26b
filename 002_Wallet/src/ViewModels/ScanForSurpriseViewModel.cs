/*
 * Submits a scanned code to the wallet service and passes any non-null response to the view. A
 * null response shows nothing, and an API error shows its mapped message.
 */
using System;
using System.Threading.Tasks;
using Refit;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
	class ScanForSurpriseViewModel : HeaderBasePageViewModel<IScanForSurpriseView>
	{
		public async Task ScanForSubpriseAsync(string code)
		{
			View.ShowLoading(true);
			try
			{
				var response = await WalletService.ScanForSubprise(code);
				if (response != null)
				{
					View.ScanBarcodeFinishAsync(response);
				}
			}
			catch (ApiException err)
			{
				View.DisplayLoadError(WalletService.GetErrorCode(err));
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoading(false);
		}
	}
}
