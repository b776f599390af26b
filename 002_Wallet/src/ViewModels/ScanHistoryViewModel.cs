/*
 * Shows and clears scan history for the view, wrapping each step in the loading indicator and
 * showing a generic error on failure.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models.Network.Base;
using System.Collections.Generic;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Utils;

namespace Wallet.ViewModels
{
	public class ScanHistoryViewModel : HeaderBasePageViewModel<IScanHistoryView>
	{
		public void LoadScanHistory()
		{
			View.ShowLoading(true);
			try
			{
				// No history is fetched here; the view always receives a new empty list.
				var result = new List<ScanForSizeResponse>();
				View.LoadScanHistoryFinished(result);
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();

				View.DisplayLoadError(Errors.SomethingWrong());
			}
			View.ShowLoading(false);
		}

        public async Task DeleteAllScanHistory()
        {
            View.ShowLoading(true);
			try
			{
				// Clearing history here consists of the tracking manager's delete-all call, after
				// which the view is told the delete has finished.
				TrackingManager.GetInstance().DeleteAll_Barcode();

				View.DeleteScanHistoryFinished();
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();

				View.DisplayLoadError(Errors.SomethingWrong());
			}
			View.ShowLoading(false);
		}
	}
}
