/*
 * Drives the voucher detail screen. Each voucher action shows a loading screen, calls
 * WalletService, reports through the view and hides the loading screen on each path it handles.
 * UseVoucher marks a voucher used, RedeemVoucher and RedeemVoucherV2 redeem one with different
 * feedback, and AutoUtilizedVoucher redeems and then immediately uses the issued voucher.
 * Unexpected exceptions are copied into App.Instance.ExceptionReportModel and sent as a report.
 */
using Xamarin.Essentials;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using System.Threading.Tasks;
using System;

namespace Wallet
{
    public class VoucherDetailViewModel : HeaderBasePageViewModel<IVoucherDetailView>
    {
        public VoucherDetailViewModel()
        {
        }

        /// <summary>
        /// Any non-null service response returns true and sets the local voucher to USED, even when
        /// its IsSuccessfull flag is false, which the view still receives. A null response or any
        /// exception returns false, and location_code defaults to an empty string.
        /// </summary>
        public async Task<bool> UseVoucher(MemberVoucher voucher, string location_code = "")
        {
            ShowLoadingScreen(Message.SubmittingUseVoucher);

            TrackingManager.GetInstance().Action_UtilizeVoucher(voucher.VoucherName + "(" + voucher.VoucherNumber + ")");

            try
            {
                UseVoucherResponse result = await WalletService.UseVoucher(voucher.VoucherNumber,location_code);

                if (result != null)
                {
                    View.UseVoucherFinished(result.IsSuccessfull);

                    voucher.Status = "USED";

                    HideLoadingScreen();
                    return true;
                }

                View.UseVoucherFinished(false);

            }
            catch (Refit.ApiException ex)
            {               
                // If the voucher has no remaining utilizations, the API error shows the
                // no-quantity message. Otherwise it shows the error code that WalletService
                // extracts from the exception.
                if (voucher.RemainingUtilizedQuantity == 0)
                {
                    View.DisplayNoMoreAvailableQuanlity();
                }
                else
                {
                    View.DisplayLoadError(WalletService.GetErrorCode(ex));
                }


            }
            catch (Exception ex)
            {
                // Other exceptions are reported without any message to the user, then fall through
                // to hide the loading screen and return false.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

            }

            HideLoadingScreen();

            return false;
        }

        /// <summary>
        /// Logs a tracking action, redeems the voucher and shows the outcome in a popup. On success
        /// it also refreshes the cached member points and clears the voucher list caches.
        /// </summary>
        public async Task<bool> RedeemVoucher(MemberVoucher voucher)
        {
            ShowLoadingScreen(Message.SubmittingUseVoucher);
            TrackingManager.GetInstance().Action_RedeemVoucher(voucher.VoucherName + "(" + voucher.VoucherCode + ")");
            try
            {
                RedeemResponse result = await WalletService.RedeemVoucher(voucher);

                if (!result.IsSuccess)
                {
                    HideLoadingScreen();
                    View.ShowPopupMessage(result.ErrorMessage, null, null, "", "", null);
                }
                else
                {
                    HideLoadingScreen();
                    View.ShowPopupMessage(Message.Voucher_RedeemVoucherSuccess, null, null, "", "", null);

                    //Update Member Point
                    GetMembershipSummaryResponse summaryReq = await WalletService.GetMemberPoints();
                    // Needs a cached UserInfo entry, because a missing one throws on the
                    // assignment and lands in the catch. Only its membership summary is replaced,
                    // and it is then stored back under the same key.
                    MemberInfoResponse memberInfoResponse = (MemberInfoResponse)WalletExtension.GetMemCachedDataFromKey("UserInfo");
                    memberInfoResponse.MembershipSummary = summaryReq.MembershipSummary;
                    WalletExtension.CacheToMemWithKey("UserInfo", memberInfoResponse);

                    // Clearing these keys makes the redeemable and active voucher lists load fresh
                    // after a redemption.
                    WalletExtension.ClearCacheWithKey("RedeemableVouchers");
                    WalletExtension.ClearCacheWithKey("ActiveVouchers");


                }

                return result.IsSuccess;

            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowPopupMessage(ex.Message, null, null, "", "", null);
                HideLoadingScreen();

                return false;
            }
        }

        /// <summary>
        /// Redeems like RedeemVoucher but skips tracking and cache updates, reporting through the
        /// error or success layout instead of a popup. On success the layout is shown before the
        /// loading screen hides.
        /// </summary>
        public async Task<bool> RedeemVoucherV2(MemberVoucher voucher)
        {
            ShowLoadingScreen(Message.SubmittingUseVoucher);
            
            try
            {
                RedeemResponse result = await WalletService.RedeemVoucher(voucher);

                if (!result.IsSuccess)
                {
                    HideLoadingScreen();
                    View.ShowErrorLayout(result.ErrorMessage);
                    
                }
                else
                {
                    View.ShowSuccessLayout();
                    HideLoadingScreen();
                }

                return result.IsSuccess;

            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowPopupMessage(ex.Message, null, null, "", "", null);
                HideLoadingScreen();

                return false;
            }
        }

        /// <summary>
        /// Redeems, then uses the voucher number from the redeem response, so the voucher issued by
        /// the redemption is the one utilized.
        /// </summary>
        public async Task<bool> AutoUtilizedVoucher(MemberVoucher voucher)
        {
            ShowLoadingScreen(Message.SubmittingUseVoucher);
            
            try
            {
                RedeemResponse result = await WalletService.RedeemVoucher(voucher);

                if (!result.IsSuccess)
                {
                    HideLoadingScreen();
                    View.ShowErrorLayout(result.ErrorMessage);
                    
                }
                else
                {
                    // Uses the app config's default location code and falls back to the member's
                    // own location code when that is null or empty.
                    string locationCode = App.Instance.appConfig.DefaultUtilizedLocationCode;
                    if(App.Instance.appConfig.DefaultUtilizedLocationCode == null ||
                        App.Instance.appConfig.DefaultUtilizedLocationCode == "")
                    {
                        locationCode = App.Instance.AppSettings.MemberLocationCode;
                    }

                    UseVoucherResponse resultUsed = await WalletService.UseVoucher(result.VoucherInfo.VoucherNumber, locationCode);

                    // Any non-null use response counts as success. The voucher passed in, not the
                    // issued one, is set to USED.
                    if (resultUsed != null)
                    {
                        View.UseVoucherFinished(resultUsed.IsSuccessfull);
                        voucher.Status = "USED";

                        View.ShowSuccessLayout();

                        HideLoadingScreen();
                        return true;
                    }

                    // A null use response still returns true through the successful redeem result
                    // below.
                    View.UseVoucherFinished(false);
                    HideLoadingScreen();

                }

                return result.IsSuccess;

            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowPopupMessage(ex.Message, null, null, "", "", null);
                HideLoadingScreen();

                return false;
            }
        }

        /// <summary>
        /// Exceptions thrown by the view are caught and ignored.
        /// </summary>
        public void ShowPopupMessage(string msg)
        {
            try
            {
                View.ShowPopupMessage(msg, null, null, "", "", null);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Forwards the arguments to the view unchanged.
        /// </summary>
        public void ShowQRCodeOrBarCodeImage(bool isShowQRCode, string content,string voucherName)
        {
            View.ShowQRCodeOrBarCodeImage(isShowQRCode, content, voucherName);
        }
    }
}
