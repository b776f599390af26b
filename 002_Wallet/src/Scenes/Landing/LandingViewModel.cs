/*
 * Drives the landing screen: Sign in with Apple, plus navigation to the other login, sign-up and
 * guest flows. An Apple login exchanges the identity token on the main thread and stores the
 * response as the current user. It then hands the response to LoginFinishedAsync, which maps
 * failures to popups or errors and on success runs HandleLoginSucceeded. That success path resets
 * app-wide cached form data and compares the profile language with the app's. It then either
 * offers a reload, or preloads member info and runs the contact-consent check, which ends in
 * gotoHomePage.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.SimpleLogger;
using Refit;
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
using Wallet.Helpers;

namespace Wallet.Scenes.Landing
{
    public class LandingViewModel : HeaderBasePageViewModel<ILandingView>
    {
        /// <summary>
        /// Profile fetched during login, kept in a field so the reload-now popup callback can read
        /// its language preference after CheckProfileLanguageShowReload has returned.
        /// </summary>
        ProfileResponse profileInfo;
        public void LoginWithAppleID(string ids_token)
        {
            // The overlay is raised before the work is queued, and each failure path below lowers
            // it again.
            View.ShowLoadingScreen(true, Message.LoggingIn);
            // The work runs inside a main-thread lambda, so this method returns before the login
            // finishes and exceptions are handled inside the lambda rather than by the caller.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    LoginResponse loginResponse = await WalletService.LoginWithOpenID(MediaCode.Apple,
                        ids_token);
                    
                    // The response is stored as the user info before LoginFinishedAsync checks its
                    // token, so even a response with an empty token is saved here.
                    App.Instance.AppSettings.UserInfo = loginResponse;
                    TrackingManager.GetInstance().Member_Login("Login by AppleID");
                    await LoginFinishedAsync(loginResponse);
                }
                catch (ApiException exception)
                {
                    // API errors are not sent as exception reports; they are converted to an Error
                    // and go through the same outcome mapping, with a null result.
                    await LoginFinishedAsync(null, WalletService.GetErrorCode(exception));
                }
                catch (InvalidOperationException exception)
                {
                    // Every other exception is written into the shared exception report and sent,
                    // then shown as a type-specific error: invalid operation, network issue,
                    // timeout, or the generic message for anything else.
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
            });
        }
        /// <summary>
        /// A null result or an empty token counts as failure, and the error code picks the
        /// reaction. 1004 maps to the locked-account popup, 1001 to wrong credentials, and 1000
        /// opens the Apple link dialog. 3 shows the server message as a popup, any other code shows
        /// it as a load error, and no error shows the generic message. For example, an ApiException
        /// yielding code 1001 ends on the wrong-credentials popup.
        /// </summary>
        public async Task LoginFinishedAsync(LoginResponse result, Error er = null)
        {
            if (result == null || string.IsNullOrEmpty(result.Token))
            {
                if (er != null && er.ErrorCode == 1004)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowPopupMessage(Message.LoginLockAccount);
                }
                else if (er != null && er.ErrorCode == 1001)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowPopupMessage(Message.LoginWrongCredentials);
                }
                else if (er != null && er.ErrorCode == 1000)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowAddAppleLinkDialog();
                }
                else if (er != null && er.ErrorCode == 3)
                {
                    View.ShowLoadingScreen(false);
                    View.ShowPopupMessage(er.Message);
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
                await HandleLoginSucceeded();
            }
        }
        private async Task HandleLoginSucceeded()
        {
            // Sets the reset flag and clears the stored feedback fields and store-info form before
            // the profile request, so this happens even if that request fails.
            App.Instance.isResetCachedData = true;
            App.Instance.SubmitFeedbackFields = null;
            App.Instance.StoreInfoDynamicForm = null;
            // When the reload popup was shown, its buttons carry the flow on, so this path stops
            // here to avoid continuing twice.
            if (!await CheckProfileLanguageShowReload())
            {
                await PreloadUserInfo();
                HideLoadingScreen();
                // gotoHomePage is handed to the consent check as the step that performs
                // navigation.
                await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage,true);
            }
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
        /// Returns true only when it has shown the reload popup because the profile's language
        /// preference is non-empty and differs from the current app language.
        /// </summary>
        private async Task<bool> CheckProfileLanguageShowReload() {
            profileInfo = null;
            // Any failure while fetching is swallowed and leaves profileInfo null, which makes the
            // method return false so login proceeds without a language check.
            try {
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
                    // LANRERO uses the demo endpoint and CYLEBEX uses the customize endpoint. Unknown
                    // types get the standard profile.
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


            // Only a profile that was actually fetched is cached under the ProfileInfo key.
            if (profileInfo != null) WalletExtension.CacheToMemWithKey("ProfileInfo", profileInfo);

            if (!string.IsNullOrEmpty(profileInfo?.LanguagePreference) && !profileInfo.LanguagePreference.Equals(AppSettings.Instance.CurrentLanguageCode)) {
                View.ShowLoadingScreen(false);
                // The two actions are passed in the same order as the ReloadLater and ReloadNow
                // labels. The first resumes the normal login path; the second saves the profile
                // language and reloads the app.
                View.ShowPopupMessage(Message.Notice + "\n" +
                                      Message.ReloadAppConfirm1,
                    async () => {
                        await PreloadUserInfo();
                        HideLoadingScreen();
                        await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage,true);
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
        /// Fetches member info and, when present, flags it as cached and stores it in the app's
        /// cached data and in the memory cache under UserInfo. Failures are reported and hide the
        /// overlay but are not rethrown, so the caller still moves on to the consent check.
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
            }
        }
        public void LoginWithExistingAccountHandler()
        {
            App.Instance.ShowLoginWithAccountPage(false);
        }
        public void LoginWithMemberCardHandler()
        {
            App.Instance.ShowLoginWithMemberCardPage();
        }
        public void SignUpHandler()
        {
            // Starts a fresh sign-up body with an empty property list and the join time set to the
            // local current time. It is stored on the app for the sign-up steps to fill in.
            var signupBody = new SignupBody();
            signupBody.Properties = new System.Collections.Generic.List<Property>();
            signupBody.DateJoined = DateTime.Now;
            App.Instance.SignupBody = signupBody;
            App.Instance.ShowNewSignUpPage_Step1();
        }
        public async Task LoginHandlerAsync_V1()
        {
            // Records that the old login page is being opened from the landing page before
            // navigating.
            App.Instance.IsNavigatedLoginOldPageFromLandingPage = true;
            await App.Instance.ShowLoginAsync_OLD(true);
        }
        public async Task SignUpHandlerAsync_V1()
        {
            await App.Instance.ShowSignUpAsync(null, true);
        }
        public void ContinueAsGuestHandler()
        {
            // Navigation is queued on the main thread, so this handler returns at once.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Instance.ShowHomeLoggedOutAsync();
            });
        }
        /// <summary>
        /// The overlay is hidden on both success and failure; exceptions are reported, not
        /// rethrown.
        /// </summary>
        public async Task GetAppleProfileAsync(string ids_token)
        {
            View.ShowLoadingScreen(true);
            try
            {
                var profile = await WalletService.GetEmailFromApple(ids_token);
                View.ShowLoadingScreen(false);
            }
            catch (Exception exception)
            {
                App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
            }
        }
    }
}
