/*
 * Looks up stock for a scanned barcode, then gets the device position before handing both to the
 * view. The loading indicator wraps the whole sequence.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Xamarin.Forms;
using Wallet.Models.Network;
using Wallet.Helpers;
using Plugin.SimpleLogger;

namespace Wallet
{
	public class ScanForSizeViewModel : ViewModels.HeaderBasePageViewModel<IScanForSizeView>
	{
		public async Task ScanForSizeAsync(string code)
        {
            // Without connectivity, the method returns before the loading indicator is shown.
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }
            View.ShowLoading(true);
            try
            {
                var scanForSizeResponse = await WalletService.ScanForSize(code);
                if (scanForSizeResponse != null)
                {
                    Position result = await GetLocation();
                    // A null position means GetLocation has already shown an error, or the helper
                    // returned nothing, so the view gets no scan result.
                    if (result != null)
                    {
                        await View.ScanBarcodeFinish(scanForSizeResponse, result);
                    }
                }
                else
                {                    
					View.DisplayLoadError(Models.Network.Base.Errors.ScanForSizeNoData());
                }
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }

            // This runs after both success and a caught exception.
            View.ShowLoading(false);
        }

        /// <summary>
        /// Any exception is reported, then the GPS error is shown and null returned. A null from
        /// LocationHelper is passed back without that error.
        /// </summary>
        private async Task<Position> GetLocation()
        {
            try
            {
                return await LocationHelper.GetLocation();
            }
            catch (OperationCanceledException ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }

            View.DisplayLoadError(Models.Network.Base.Errors.PleaseGPS());

            return null;
        }
	}
}
