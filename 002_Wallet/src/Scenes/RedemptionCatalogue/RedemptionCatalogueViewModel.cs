/*
 * Loads redeemable vouchers for the redemption catalogue and reports the outcome to the view.
 * GetVouchers returns the service result, or null after reporting and logging a caught exception.
 * FinishLoadData shows the empty state for zero vouchers, hands a non-empty list to an
 * IRedemptionCatalogueView, or shows a load error for null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.SimpleLogger;
using Refit;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Base;
using Wallet.Utils;
using Xamarin.Forms;
using static Wallet.App;

namespace Wallet.Scenes.RedemptionCatalogue
{
  public class RedemptionCatalogueViewModel : HomeViewModel
  {
    public IList<MemberVoucher> Vouchers { get; private set; }
    public RedemptionCatalogueViewModel()
    {
    }

    public async Task<IList<MemberVoucher>> GetVouchers()
    {
      try
      {
        
        var result = await WalletService.GetRedeemableVouchersAsync();
        return result;


      }
      catch (ApiException ex)
      {

                // Common Error
        Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
        Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
        Instance.SendExceptionReport();    
        CrossSimpleLogger.Current.Error("API exception: " + ex.ToString(), ex);


      }
      catch (Exception ex)
      {
        // Common Error
        Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
        Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
        Instance.SendExceptionReport();
        CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);

      }
      // Reached only after an exception was caught, since the success path returns earlier; here
      // the loading screen is hidden before returning null.
      HideLoadingScreen();
            return null;
    }

    public void FinishLoadData(IList<MemberVoucher> result)
    {
            if (result != null)
            {
                // An empty list counts as a successful load and shows the empty state instead of
                // an error.
                if (result.Count == 0)
                    View?.DisplayEmpty();
                else if (View is IRedemptionCatalogueView)
                    ((IRedemptionCatalogueView)View).LoadDataFinished(result);
            }
            else
            {
                HideLoadingScreen();
                View.DisplayLoadError(Errors.HomeNoDataReturned());
                CrossSimpleLogger.Current.Warning(Message.HomeNoDataReturned);
            }
            // Runs on every outcome, so the pull-to-refresh indicator always stops.
            View.ShowPullToRefresh(false);
        }
  }

  public class GetRedeemableVouchersResponse
  {
      public List<MemberVoucher> RedeemableVouchers;
  }
    
}
