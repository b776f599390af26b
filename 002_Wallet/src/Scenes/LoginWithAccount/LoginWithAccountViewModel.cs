/*
 * Handles login by email or phone with a password. The view validates its controls and runs the
 * login, and LoginAsync calls the login service and stores the response. LoginFinishedAsync then
 * turns the outcome into a login error or continues to success. Success may first divert to a
 * change-password page. Otherwise HandleLoginSucceeded resets app-wide cached form data, checks
 * the profile language, preloads member info and runs the contact-consent check before
 * gotoHomePage navigates.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.SimpleLogger;
using Refit;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Xamarin.Forms;

namespace Wallet.Scenes.LoginWithAccount
{
    public class LoginWithAccountViewModel : HeaderBasePageViewModel<ILoginWithAccountView>
    {
        /// <summary>
        /// Holds the profile from the language check so the reload-now callback can read its
        /// preference later.
        /// </summary>
        private ProfileResponse profileInfo;

        public void ForgotPasswordClicked()
        {
            App.Instance.ShowForgotPasswordPage(false);
        }

        /// <summary>
        /// Login proceeds only when the view reports the given controls valid; the view's
        /// HandleLoginAsync then performs it.
        /// </summary>
        public async Task LoginWithExistingAccountHandlerAsync(List<ControlContainer> controls)
        {
            if (View.Validate(controls))
            {
                await View.HandleLoginAsync();
            }
        }

        /// <summary>
        /// A null result or an empty token is a failure. 1004 maps to the locked-account message,
        /// 1001 to wrong credentials and 1000 to the missing email or password message. 3 shows the
        /// server message, and these four all use the inline login error. Any other code shows the
        /// server message as a load error, and no error shows the generic message.
        /// </summary>
        public async Task LoginFinishedAsync(LoginResponse result, Error er = null)
        {
			if (result == null || string.IsNullOrEmpty(result.Token))
			{
                if (er != null && er.ErrorCode == 1004)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowLoginError(Message.LoginLockAccount);
                }
                else if (er != null && er.ErrorCode == 1001)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowLoginError(Message.LoginWrongCredentials);
                }
                else if (er != null && er.ErrorCode == 1000)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowLoginError(Message.LoginNotEnterEmailPassword);
                }
                else if (er != null && er.ErrorCode == 3)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowLoginError(er.Message);
                }
                else if (er != null)
                {
                    View.ShowLoadingScreen(false);
                    View.DisplayLoadError(Errors.CustomMsg(er.Message));
                }
                else
                {
                    View.ShowLoadingScreen(false);
                    View.DisplayLoadError(Errors.SomethingWrong());
                }
            }
            else
            {

                // Only an explicit true diverts; null or false continue as a normal success. The
                // diversion opens ChangePasswordPage prefilled with the entered user name and
                // password and skips the rest of the success path.
                if (result.NeedPasswordChange.HasValue)
                {
                    if (result.NeedPasswordChange.Value)
                    {
                        await OpenPageAsync(new ChangePasswordPage
                        {
                            Email = View.UserName,
                            OldPassword = View.Password
                        });
                        return;
                    }
                }
                await HandleLoginSucceeded();
            }

        }
        /// <summary>
        /// Returns true only when it showed the reload popup, leaving further navigation to that
        /// popup's buttons. A failed fetch leaves profileInfo null and returns false.
        /// </summary>
        private async Task<bool> CheckProfileLanguageShowReload() {
            profileInfo = null;
            try {
                // LANRERO shares the demo endpoint and CYLEBEX shares the customize endpoint. Unknown
                // types fall back to the standard profile.
                switch (App.Instance.ProfileFormType) {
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
            } catch (Exception) {
                // ignored
            }


            if (profileInfo != null) WalletExtension.CacheToMemWithKey("ProfileInfo", profileInfo);

            // A missing or empty preference never triggers the popup. Example: preference "fr"
            // with current code "en" shows it, while a null profile skips it.
            if (!string.IsNullOrEmpty(profileInfo?.LanguagePreference) && !profileInfo.LanguagePreference.Equals(AppSettings.Instance.CurrentLanguageCode)) {
                View.ShowLoadingScreen(false);
                View.ShowPopupMessage(Message.Notice + "\n" +
                                      Message.ReloadAppConfirm1,
                    async () => {
                        await PreloadUserInfo();
                        HideLoadingScreen();
                        await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage, true);
                    },
                    () => {
                        // The preference is saved before ReloadApp is called.
                        AppSettings.Instance.CurrentLanguageCode = profileInfo.LanguagePreference;
                        App.Instance.ReloadApp();
                    }, Message.ReloadLater, Message.ReloadNow);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the overlay again, then opens the logged-in home page, or the previous page when
        /// LoginPage.ShouldBePushed is true.
        /// </summary>
        public void gotoHomePage()
        {
            View.ShowLoadingScreen(true, "Loading...");
            if (!LoginPage.ShouldBePushed)
                App.Instance.ShowLoggedInHomePage();
            else
                App.Instance.ShowLoggedInPreviousPage();
        }
        /// <summary>
        /// Clears per-session app data first, then stops if the reload popup was shown, because the
        /// popup's actions carry on from there.
        /// </summary>
        private async Task HandleLoginSucceeded()
        {
            App.Instance.isResetCachedData = true;
            App.Instance.SubmitFeedbackFields = null;
            App.Instance.StoreInfoDynamicForm = null;
            if (!await CheckProfileLanguageShowReload())
            {
                await PreloadUserInfo();
                HideLoadingScreen();
                await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage, true);
            }
        }

        /// <summary>
        /// Failures are reported, logged and hide the overlay without rethrowing, so login still
        /// reaches the consent check.
        /// </summary>
        private async Task PreloadUserInfo()
        {
            try
            {
                MemberInfoResponse response = await WalletService.GetMemberInfoWithoutAlert();
                if (response != null)
                {
                    const string key = "UserInfo";
                    App.Instance.CachedFlags[key] = true;
                    App.Instance.CachedData[key] = response;
                    WalletExtension.CacheToMemWithKey("UserInfo", response);
                }
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                CrossSimpleLogger.Current.Error("General exception: " + e, e);
            }
        }

        public async Task LoginAsync(string email, string password, string mobileCode, string mobileNumber)
        {
			var securityNumber = "";

            // Without connectivity the method returns here, before the overlay is shown.
            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }

            View.ShowLoadingScreen(true, Message.LoggingIn);
            try
            {
                // The trimmed email goes into the exception report first, so a report from a
                // failing login carries it. A null email makes Trim throw, and the general catch
                // turns that into the generic error. An empty email is tracked as a phone login
                // below.
                App.Instance.ExceptionReportModel.Email = email.Trim();
                LoginResponse loginResponse = await WalletService.LoginTask(email.Trim(), password,
                    securityNumber, mobileCode, mobileNumber);

                // Stored before the token is checked, as on the landing screen.
                App.Instance.AppSettings.UserInfo = loginResponse;
                if (string.IsNullOrEmpty(email))
                {
                    TrackingManager.GetInstance().Member_Login("Login by Phone");
                }
                else
                {
                    TrackingManager.GetInstance().Member_Login("Login by Email");
                }
                await LoginFinishedAsync(loginResponse);
            }
            catch (ApiException exception)
            {
                // API failures go through the error-code mapping instead of the exception report.
                await LoginFinishedAsync(null, WalletService.GetErrorCode(exception));
            }
            catch (InvalidOperationException exception)
            {
                // Other failures are reported and shown by type; a timed-out HTTP request
                // typically surfaces as the TaskCanceledException case.
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.InvalidOperation(exception.Message));
            }
            catch (HttpRequestException exception)
            {
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (TaskCanceledException exception)
            {
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.RequestTimeOut());
            }
            catch (Exception exception)
            {
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.SomethingWrong());
            }
        }
    }
}
