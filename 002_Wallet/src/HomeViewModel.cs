/*
 * Loads a member's points, chances, point expiries and vouchers through WalletService and shows
 * them on the bound home view. The Load and Get methods show the loading screen and return the
 * service result. If an exception occurs, they report it and return null. The Finish methods take
 * such a result and show user info, a voucher list or an empty state, and they treat null as a
 * failed load with an error. After member data or vouchers are shown, the profile's language
 * preference is checked against the app's language, and the user may be offered a reload. Using or
 * redeeming a voucher calls the service, updates the voucher or the cached member summary, and
 * reports the outcome to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Helpers;
using Plugin.SimpleLogger;
using System.Diagnostics;
using Wallet.ViewModels;
using System.Net.Http;
using Xamarin.Forms;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using FFImageLoading;
using Refit;
using Wallet.Views.Custom;

namespace Wallet
{
    /// <summary>
    /// Generic holder for a view of type T: BindView stores the view and UnbindView clears it.
    /// </summary>
    public class MvvmViewModel<T> where T : MvvmView
    {
        public MvvmViewModel()
        {
        }

        public T View { get; set; }

        public void BindView(T view)
        {
            View = view;
        }

        public void UnbindView()
        {
            // default(T) leaves View empty, so code that reads View after unbinding finds no view.
            View = default(T);
        }
    }

    /// <summary>
    /// Error payload mapped from the JSON keys "message" and "errorCode". ErrorCode is a plain int,
    /// so values such as 500 below are not limited to the enum.
    /// </summary>
    public class Error
    {
        [Newtonsoft.Json.JsonProperty("message")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        /// <summary>
        /// With default numbering, Ok is 0 and Generic is 1.
        /// </summary>
        public enum ErrorCodeEnum { Ok, Generic }
    }

    public class HomeViewModel : HeaderBasePageViewModel<IHomeView>
    {

        private static Boolean isFcmTokenSavedToServer = false;

        public IList<PointExpiry> PointExpiries { get; set; }
        /// <summary>
        /// This is the first entry of PointExpiries. It is null when the list is null or empty. The
        /// list is taken in the order the service returned it.
        /// </summary>
        public PointExpiry NearestPointExpiry
        {
            get
            {
                if (PointExpiries == null) return null;
                return PointExpiries.FirstOrDefault();
            }
        }

        /// <summary>
        /// Picks between the empty state and the voucher list, then runs the language check. A null
        /// list is treated as a failed load and gets an error. The pull-to-refresh indicator is
        /// turned off on both paths.
        /// </summary>
        public async Task FinishLoadVouchers(IList<MemberVoucher> vouchers)
        {
			if (vouchers != null)
			{
				if (vouchers == null || vouchers.Count == 0)
				{
					View?.DisplayEmpty();
				}
				else
				{
					View?.DisplayMemberVoucher(vouchers);
				}
                await CheckProfileLanguage();
			}
			else
			{
				HideLoadingScreen();
				View.DisplayLoadError(Errors.HomeNoDataReturned());
				CrossSimpleLogger.Current.Warning(Message.HomeNoDataReturned);
			}
			View.ShowPullToRefresh(false);

        }

        /// <summary>
        /// Caches the expiries on this model and pushes points, chances and the first expiry into
        /// AppSettings before updating the view. The loading screen is hidden here only on the null
        /// path.
        /// </summary>
        public async Task FinishLoadData(MemberInfoResponse result)
        {
            if (result != null)
            {
                PointExpiries = result?.MembershipSummary?.PointExpiries;

                // Any missing link in the chain gives 0. For example, a MembershipSummary with no
                // AccountSummary stores 0 points.
                AppSettings.Instance.UserPoints = result?.MembershipSummary?.AccountSummary?.balance ?? 0;
                AppSettings.Instance.UserChances = result?.MembershipSummary?.ChanceSummary?.Balance ?? 0;
                AppSettings.Instance.NearestPointExpiry = result?.MembershipSummary?.PointExpiries?.FirstOrDefault();

                View?.DisplayUserInfo(result.ProfileSummary, result.MembershipSummary, result.QualificationInfo);

                if (result.MemberVouchers == null || result.MemberVouchers.Count == 0)
                {
                    View?.DisplayEmpty();
                }
                else
                {
                    View?.DisplayMemberVoucher(result.MemberVouchers);
                }
                await CheckProfileLanguage();
            }
            else
            {
                this.HideLoadingScreen();
                View.DisplayLoadError(Errors.HomeNoDataReturned());
                CrossSimpleLogger.Current.Warning(Message.HomeNoDataReturned);
            }
        }

        /// <summary>
        /// Does nothing unless the app config allows language selection on first open. The profile
        /// endpoint follows ProfileFormType: LANRERO shares the demo call, CYLEBEX shares the
        /// customize call, and unlisted types use the standard call.
        /// </summary>
        private async Task CheckProfileLanguage()
        {
            if (!App.Instance.appConfig.AllowLanguageSelectionOnFirstAppOpen)
            {
                return;
            }

            // Any exception from the profile call is swallowed, so profileInfo stays null and no
            // popup follows.
            ProfileResponse profileInfo = null;
            try{
                switch (App.Instance.ProfileFormType)
                {
                    case ProfileFormStatus.Standard:
                        profileInfo = await WalletService.GetProfileInfo();
                        break;
                    case ProfileFormStatus.Customize:
                        profileInfo = await WalletService.GetCustomizeProfileInfo();
                        break;
                    case ProfileFormStatus.Demo:
                        profileInfo = await WalletService.GetDemoProfileInfo();
                        break;
                    case ProfileFormStatus.LANRERO:
                        profileInfo = await WalletService.GetDemoProfileInfo();
                        break;
                    case ProfileFormStatus.CYLEBEX:
                        profileInfo = await WalletService.GetCustomizeProfileInfo();
                        break;
                    default:
                        profileInfo = await WalletService.GetProfileInfo();
                        break;
                }
            }
            catch (Exception)
            {
            }

            // string.Equals here is ordinal and case-sensitive, so "en" against a stored "EN"
            // would still prompt. An empty or missing preference never prompts.
            if (!string.IsNullOrEmpty(profileInfo?.LanguagePreference) && !profileInfo.LanguagePreference.Equals(AppSettings.Instance.CurrentLanguageCode))
            {
                // The first callback ("later") does nothing. The second one stores the profile's
                // language code before calling ReloadApp.
                View.ShowPopupMessage(Message.Notice + "\n" + Message.ReloadAppConfirm1, () =>
                   {
                        //Later
                    }, () =>
                   {
                       AppSettings.Instance.CurrentLanguageCode = profileInfo.LanguagePreference;
                       App.Instance.ReloadApp();
                    }, Message.ReloadLater, Message.ReloadNow);
            }
        }

        /// <summary>
        /// A null or empty loadingMessage falls back to the default home message. The loading
        /// screen is hidden only when an exception occurs; on success, the result is returned with
        /// it still showing.
        /// </summary>
        public async Task<MemberInfoResponse> LoadData(string loadingMessage = null)
        {
            if (String.IsNullOrEmpty(loadingMessage))
            {
                loadingMessage = Message.LoadingHomeData;
            }
            this.ShowLoadingScreen(loadingMessage);
            View.ShowPullToRefresh(false);
            try
            {
                return await WalletService.GetMemberInfo();
            }
            catch (Exception ex)
            {

                // The shared exception report model is filled in before SendExceptionReport, and
                // each report overwrites the previous values.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                this.HideLoadingScreen();
                CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);
            }

            return null;
        }
        /// <summary>
        /// When isShowLoading is false, no loading screen is shown, but a failure still calls
        /// HideLoadingScreen.
        /// </summary>
        public async Task<IList<MemberVoucher>> GetVouchersWithStatus(string status, string loadingMessage = null,bool isShowLoading = true)
        {
            if (String.IsNullOrEmpty(loadingMessage))
            {
                loadingMessage = Message.LoadingHomeData;
            }
            if (isShowLoading)
            {
                this.ShowLoadingScreen(loadingMessage);
            }
            try
            {
                IList<MemberVoucher> listVoucher = null;
                // The match ignores case, so "Redeem" or "REDEEM" uses the redeemable-vouchers
                // call. Any other status is sent as is. A null status throws inside the try and
                // ends in the catch, so the method returns null.
                if (status.ToLower().Equals("redeem"))
                {
                    listVoucher = await WalletService.GetRedeemableVouchersAsync();
                }
                else
                {
                    listVoucher = await WalletService.GetListVouchers(status);
                }
                return listVoucher;
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                this.HideLoadingScreen();
                CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);
            }

            return null;
        }

        /// <summary>
        /// Returns true whenever the service sends back a response, whatever its IsSuccessfull
        /// value. The view receives that flag separately.
        /// </summary>
        public async Task<bool> UseVoucher(MemberVoucher voucher,string location_code = "")
        {
            this.ShowLoadingScreen(Message.SubmittingUseVoucher);
            try
            {
                var result = await WalletService.UseVoucher(voucher.VoucherNumber,location_code);
                if (result != null)
                {
                    View.UseVoucherFinished(result.IsSuccessfull);

                    // The local status becomes "USED" on any non-null response.
                    voucher.Status = "USED";

                    this.HideLoadingScreen();
                    return true;    
                }
                else
                {
                    View.UseVoucherFinished(false);
                }
            }
            catch (Refit.ApiException ex)
            {
                // API errors are not sent as exception reports. A voucher with no remaining
                // quantity gets its own message; any other case shows the service's error code.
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
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                View.UseVoucherFinished(false);
            }

            this.HideLoadingScreen();

            return false;
        }

        /// <summary>
        /// Returns the service's IsSuccess. After a success, the current points are fetched and
        /// only MembershipSummary is replaced in the cached "UserInfo" entry, so the cached profile
        /// and qualification data are shown again unchanged.
        /// </summary>
        public async Task<bool> RedeemVoucher(MemberVoucher voucher)
        {
            this.ShowLoadingScreen(Message.SubmittingUseVoucher);
            try
            {
                var result = await WalletService.RedeemVoucher(voucher);
                if (!result.IsSuccess)
                {
                    this.HideLoadingScreen();
                    View.ShowPopupMessage(result.ErrorMessage);
                }
                else
                {
                    this.HideLoadingScreen();
                    View.ShowPopupMessage(Message.Voucher_RedeemVoucherSuccess);

                    var response = await WalletService.GetMemberPoints();

                    // An exception in this refresh goes to the catch below, so the method returns
                    // false even though the success popup has already been shown.
                    var res = (MemberInfoResponse) WalletExtension.GetMemCachedDataFromKey("UserInfo");
                    res.MembershipSummary = response.MembershipSummary;
                    WalletExtension.CacheToMemWithKey("UserInfo", res);

                    View?.DisplayUserInfo(res.ProfileSummary, res.MembershipSummary, res.QualificationInfo);
                }
                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                this.HideLoadingScreen();

                return false;
            }
        }

        public void ShowPopupMessage(string msg) {
            View.ShowPopupMessage(msg);
        }

        public void ShowQRCodeOrBarCodeImage(bool isShowQRCode, string content, string voucherName) {
            View.ShowQRCodeOrBarCodeImage(isShowQRCode, content, voucherName);
        }

        /// <summary>
        /// Loads redeemable vouchers. API and general exceptions are both reported and logged under
        /// different prefixes.
        /// </summary>
        public async Task<IList<MemberVoucher>> GetVouchers()
        {
            ShowLoadingScreen(Message.LoadingVouchers);
            View.ShowPullToRefresh(false);
            try
            {
                return await WalletService.GetRedeemableVouchersAsync();
            }
            catch (Refit.ApiException exception)
            {
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                CrossSimpleLogger.Current.Error("API exception: " + exception.ToString(), exception);
            }
            catch (Exception ex)
            {

                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);
            }

            // Reached only after an exception. A successful call returns above with the loading
            // screen still shown.
            this.HideLoadingScreen();
            return null;
        }

        /// <summary>
        /// A null result becomes an Error with ErrorCode 500 and the no-data message.
        /// </summary>
        public void FinishGetRedeemtionVoucher(IList<MemberVoucher> result)
        {
            if (result != null)
            {
                if (result.Count == 0)
                {
                    View?.DisplayEmpty();
                }
                else
                {
                    View?.DisplayMemberVoucher(result);
                }
            }
            else
            {
                this.HideLoadingScreen();
                var error = new Error();
                error.Message = Message.HomeNoDataReturned;
                error.ErrorCode = 500;
                View.DisplayLoadError(error);
                CrossSimpleLogger.Current.Warning(Message.HomeNoDataReturned);
            }
        }
        /// <summary>
        /// Visibility is read from a CustomLabel built for the control ID and page ID, and the page
        /// ID defaults to "VoucherListPage". The three methods below each query one control ID on
        /// that page.
        /// </summary>
        bool isVisible(string controlID, string pageID = "VoucherListPage") {
            CustomLabel cLabel = new CustomLabel(controlID, pageID);
            return cLabel.IsVisible;
        }
        public bool IsHideStampUsed() {
            return isVisible("HideStampUsed", "VoucherListPage");
        }
        public bool IsHideStampExpired(){
            return isVisible("HideStampExpired", "VoucherListPage");
        }
        public bool IsHHideStampCollected(){
            return isVisible("HideStampCollected", "VoucherListPage");
        }
    }
}
