/*
 * Drives the login screen: it validates email and password, calls WalletService for email, Apple
 * ID and Facebook logins, and turns each outcome into view calls. Every successful login stores
 * the response in AppSettings.UserInfo and then passes through HandleLoginSucceededAsync. That
 * method resets cached app data, compares the profile's language with the app's language, preloads
 * member info and, after the contact-consent check, routes through gotoHomePage. Failures are
 * written to App.Instance.ExceptionReportModel and reported, the loading screen is hidden, and a
 * message is chosen from the exception type or the server error code. The Facebook entry points
 * either use the native SDK through App.Instance.FacebookLoginHandler or open LoginFacebookPage.
 */
using System;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using System.Threading.Tasks;
using Wallet.Helpers;
using Xamarin.Forms;
using Refit;
using Wallet.Models.Network;
using System.Net.Http;
using FFImageLoading;
using FFImageLoading.Forms;
using Wallet.Utils;
using Wallet.Views;
using Wallet.ViewModels;
using Wallet.Models;
using Plugin.SimpleLogger;
using FFImageLoading.Transformations;
using XLabs;

namespace Wallet.Scenes.Login
{
    public class LoginViewModel : HeaderBasePageViewModel<ILoginView>
    {
        /// <summary>
        /// Written by CheckProfileLanguageShowReload and read later by the reload-now popup action,
        /// which copies its LanguagePreference into the app settings.
        /// </summary>
        ProfileResponse profileInfo;

        public void LoginWithAppleID(string ids_token)
        {
            // Clearing this flag makes gotoHomePage open the logged-in home page rather than go
            // back to a previous page.
            LoginPage.ShouldBePushed = false;
            // Show loading first
            View.ShowLoadingScreen(true, Message.LoggingIn);
            // The work is queued on the main thread, so this method returns before the login
            // finishes. Errors are handled inside the queued block because nothing awaits it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    LoginResponse result = await WalletService.LoginWithOpenID(MediaCode.Apple, ids_token);
                    App.Instance.AppSettings.UserInfo = result;
                    TrackingManager.GetInstance().Member_Login("Login by AppleID");
                    await LoginFinishedAsync(result);
                }
                catch (ApiException apiException)
                {
                    var e = WalletService.GetErrorCode(apiException);

                    // isLoginWithOpenID makes LoginFinishedAsync answer code 1000 with the Apple
                    // link dialog, and any other unmatched code with the server's own message.
                    await LoginFinishedAsync(result: null, er: e, isLoginWithOpenID: true);
                }
                catch (InvalidOperationException invEx)
                {
                    App.Instance.ExceptionReportModel.StackTrace = invEx.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = invEx.Message;
                    App.Instance.SendExceptionReport();
                    View.ShowLoadingScreen(false, null);
                    View.DisplayLoadError(Errors.InvalidOperation(invEx.Message));
                }
                catch (HttpRequestException reqEx)
                {
                    App.Instance.ExceptionReportModel.StackTrace = reqEx.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = reqEx.Message;
                    App.Instance.SendExceptionReport();
                    View.ShowLoadingScreen(false, null);
                    View.DisplayLoadError(Errors.NetworkIssue());
                }
                catch (TaskCanceledException taskCEx)
                {
                    App.Instance.ExceptionReportModel.StackTrace = taskCEx.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = taskCEx.Message;
                    App.Instance.SendExceptionReport();
                    View.ShowLoadingScreen(false, null);
                    View.DisplayLoadError(Errors.RequestTimeOut());
                }
                catch (Exception ex)
                {
                    App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                    App.Instance.SendExceptionReport();
                    View.ShowLoadingScreen(false, null);
                    View.DisplayLoadError(Errors.SomethingWrong());
                }
            });
        }

        public async Task LoginAsync(string email, string password, string fbToken)
        {
            // Check validate data
            if (!Validate(email, password))
            {
                // Validate has already shown the matching error on the view.
                return;
            }

            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }

            // Show loading first
            View.ShowLoadingScreen(true, Message.LoggingIn);
            try
            {
                // The trimmed email is stored before the call, so any exception report sent below
                // includes it.
                App.Instance.ExceptionReportModel.Email = email.Trim();
                // fbToken comes from the view; it is set when this page was opened from the
                // Facebook link dialog to attach that account.
                var result = await WalletService.LoginTask(email.Trim(), password, fbToken, "", "");
                App.Instance.AppSettings.UserInfo = result;
                TrackingManager.GetInstance().Member_Login("Login by Email");
                await LoginFinishedAsync(result);
            }
            catch (ApiException apiException)
            {
                var e = WalletService.GetErrorCode(apiException);

                await LoginFinishedAsync(result: null, er: e);
            }
            catch (InvalidOperationException invEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = invEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = invEx.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.InvalidOperation(invEx.Message));
            }
            catch (HttpRequestException reqEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = reqEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = reqEx.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (TaskCanceledException taskCEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = taskCEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = taskCEx.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.RequestTimeOut());
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.SomethingWrong());
            }
        }

        public async Task LoginWithFacebookAsync(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            }

            if (!WalletService.CheckNetworkConnectivity())
            {
                return;
            }

            // Show loading
            View.ShowLoadingScreen(true);

            try
            {
                var result = await WalletService.LoginWithFacebook(accessToken);
                App.Instance.AppSettings.UserInfo = result;
                TrackingManager.GetInstance().Login_Facebook();
                await HandleLoginSucceededAsync();
            }
            catch (ApiException apiException)
            {
                App.Instance.ExceptionReportModel.StackTrace = apiException.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = apiException.Message;
                App.Instance.SendExceptionReport();
                var e = WalletService.GetErrorCode(apiException);

                // Code 1000 means the Facebook account is not registered. The user is offered to
                // link it to an existing account or to sign up, and the plain error message is
                // skipped.
                if (e != null && e.ErrorCode == 1000)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowAddLinkDialog(accessToken);
                    return;
                }
                View.DisplayLoadError(Errors.SomethingWrong());
            }
            catch (InvalidOperationException invEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = invEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = invEx.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.InvalidOperation(invEx.Message));
            }
            catch (HttpRequestException reqEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = reqEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = reqEx.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (TaskCanceledException taskCEx)
            {
                App.Instance.ExceptionReportModel.StackTrace = taskCEx.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = taskCEx.Message;
                App.Instance.SendExceptionReport();
                View.DisplayLoadError(Errors.RequestTimeOut());
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
                View.DisplayLoadError(Errors.SomethingWrong());
            }
            finally
            {
                // Also runs after the early return in the code-1000 branch and after success, so
                // the loading screen is always hidden when this method ends.
                View.ShowLoadingScreen(false);
            }
        }

        public async Task GetFacebookProfileAsync(string accessToken)
        {
            // Show loading
            View.ShowLoadingScreen(true);

            try
            {
                var facebookProfile = await WalletService.GetFacebookProfile(accessToken);
                // The token is put on the profile so the sign-up page receives it with the profile
                // data.
                facebookProfile.Token = accessToken;
                await App.Instance.ShowSignUpAsync(facebookProfile, false, "");
            }
            catch (Exception e)
            {
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
            }
        }

        public override void HeaderRightButtonClickedHandler(object sender, EventArgs ea)
        {
            base.HeaderRightButtonClickedHandler(sender, ea);
            // After the base handling, the login scene is shown again with false as its argument.
            App.Instance.ShowLogin(false);
        }


        public async Task ForgotPasswordClickedAsync()
        {
            await OpenPageAsync(new ForgotPasswordPage());
        }

        public async Task ForgotPasswordClicked(object sender, EventArgs e)
        {
            await OpenPageAsync(new ForgotPasswordPage());
        }

        public async Task GuestButtonAsync_Clicked(object sender, EventArgs e)
        {
            await App.Instance.ShowHomeLoggedOutAsync();
        }

        public async Task SignUpButtonAsync_Clicked(object sender, EventArgs e)
        {
            await App.Instance.ShowSignUpAsync(null, true, "");
        }

        public bool Validate(string username, string pass)
        {
            string errorMsg = "";
            // Check validation
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(pass))
            {
                View.ShowLoginError(Message.LoginNotEnterEmailPassword);
                return false;
            }
            if (!ValidateHelper.ValidateEmail(username, out errorMsg))
            {
                View.ShowLoginError(Message.InvalidEmailFormat);
                return false;
            }
            if (string.IsNullOrEmpty(pass))
            {
                View.ShowLoginError(Message.LoginNotEnterPassword);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null result or an empty Token counts as failure. If er is also null, the loading
        /// screen is hidden and a generic error is shown.
        /// </summary>
        public async Task LoginFinishedAsync(LoginResponse result, Error er = null, bool isLoginWithOpenID = false)
        {
            // Error codes map to messages as follows: 1004 locked account, 1001 invalid password,
            // 1002 inactive password, 1003 more than one active password, and 3 the server's own
            // text. Code 1000 shows the Apple link dialog for OpenID logins and the server text
            // otherwise.
            if (result == null || string.IsNullOrEmpty(result.Token))
            {
                if (er != null && er.ErrorCode == 1004)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowLoginError(Message.LoginLockAccount);
                }
                else if (er != null && er.ErrorCode == 1000)
                {
                    View.ShowLoadingScreen(false, null);
                    if (isLoginWithOpenID)
                    {
                        View.ShowAddAppleLinkDialog();
                    }
                    else
                    {
                        View.ShowLoginError(er.Message);
                    }
                }
                else if (er != null && er.ErrorCode == 1001)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowLoginError(Message.LoginInvalidPassword);
                }
                else if (er != null && er.ErrorCode == 1002)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowLoginError(Message.LoginNotActivePassword);
                }
                else if (er != null && er.ErrorCode == 1003)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowLoginError(Message.LoginMoreThanOneActivePassword);
                }
                else if (er != null && er.ErrorCode == 3)
                {
                    View.ShowLoadingScreen(false, null);
                    View.ShowLoginError(er.Message);
                }
                else if (er != null)
                {
                    View.ShowLoadingScreen(false, null);
                    // Any other server error shows the server message for OpenID logins. Email
                    // logins get the generic wrong-credentials text instead.
                    if (isLoginWithOpenID)
                    {
                        View.DisplayLoadError(Errors.CustomMsg(er.Message));
                    }
                    else
                    {
                        View.ShowLoginError(Message.LoginWrongCredentials);
                    }
                }
                else
                {
                    View.ShowLoadingScreen(false, null);
                    View.DisplayLoadError(Errors.SomethingWrong());
                }
            }
            else
            {
                // When the server asks for a password change, the current username and password
                // from the view are passed on as the old credentials, and the home navigation is
                // skipped.
                if (result.NeedPasswordChange != null && result.NeedPasswordChange.Value == true)
                {
                    await OpenPageAsync(new ChangePasswordPage { Email = View.Username, OldPassword = View.Password });
                }
                else
                {
                    await HandleLoginSucceededAsync();
                }
            }
        }

        /// <summary>
        /// Chooses where to land after login. Two specific package names always go to the logged-in
        /// home page. So does a login that was not pushed onto a previous page. A login reached
        /// from the landing page also goes home, and that flag is cleared so it applies only once.
        /// Every other case returns to the previous page.
        /// </summary>
        void gotoHomePage()
        {
            App.Instance.GetNumberUnreadMsgAndUpdateUI();
            View.ShowLoadingScreen(true, "Loading...");
            string Bundle = Hardware.GetPackageName();
            if (Bundle.Equals("com.example.loyaltyapp.uat") || Bundle.Equals("com.example.loyaltyapp"))
            {
                App.Instance.ShowLoggedInHomePage();
                return;
            }

            if (LoginPage.ShouldBePushed == false)
            {
                App.Instance.ShowLoggedInHomePage();
                return;
            }
            if (App.Instance.IsNavigatedLoginOldPageFromLandingPage)
            {
                App.Instance.ShowLoggedInHomePage();
                App.Instance.IsNavigatedLoginOldPageFromLandingPage = false;
                return;
            }


            App.Instance.ShowLoggedInPreviousPage();

        }
        private async Task HandleLoginSucceededAsync()
        {
            // Navigate to home page
            App.Instance.isResetCachedData = true;
            // Clears per-user cached forms so data from an earlier session is not shown to the new
            // user.
            App.Instance.SubmitFeedbackFields = null;
            App.Instance.StoreInfoDynamicForm = null;
            // Check Profile Language Show Reload 
            var neeedReload = await CheckProfileLanguageShowReload();
            // When the reload prompt was shown, the flow stops here, and the popup's buttons
            // either continue the same steps or reload the app.
            if (neeedReload == false)
            {
                // Preload member info
                await PreloadUserInfo();
                HideLoadingScreen();
                await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage, true);
            }
        }
        private async Task PreloadUserInfo()
        {
            try
            {
                MemberInfoResponse result = await WalletService.GetMemberInfoWithoutAlert();
                if (result != null)
                {
                    string Key = "UserInfo";
                    // The member info is cached in the flag and data dictionaries and in the
                    // memory cache under the same key, so later screens can read it without
                    // another request.
                    App.Instance.CachedFlags[Key] = true;
                    App.Instance.CachedData[Key] = result;
                    WalletExtension.CacheToMemWithKey("UserInfo", result);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported and logged but not rethrown, so login still proceeds to
                // the consent check and navigation.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false, null);
                CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);
            }

        }
        private async Task<bool> CheckProfileLanguageShowReload()
        {
            // Reset before fetching, so a failed fetch leaves null instead of a previous user's
            // profile.
            profileInfo = null;
            try
            {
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
                    // LANRERO shares the demo fetch, CYLEBEX shares the customize fetch, and any other
                    // type uses the standard fetch.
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
            catch (Exception e)
            {

            }
            // A fetch that throws is swallowed, and profileInfo stays null. The language
            // comparison below then finds no preference, and the method returns false.
            if (profileInfo != null)
                WalletExtension.CacheToMemWithKey("ProfileInfo", profileInfo);
            // Example: the app language is en and the profile prefers th, so the prompt is shown.
            // A profile in en, or one with no preference, returns false and lets login continue.
            if (!string.IsNullOrEmpty(profileInfo?.LanguagePreference)
                && !profileInfo.LanguagePreference.Equals(AppSettings.Instance.CurrentLanguageCode))
            {
                View.ShowLoadingScreen(false, null);
                // The first action, labelled ReloadLater, finishes login in the current language.
                // The second, labelled ReloadNow, switches the app language to the profile's
                // preference and reloads the app.
                View.ShowPopupMessage(Message.Notice + "\n"
                                       + Message.ReloadAppConfirm1,
                                       async () =>
                                       {
                                           await PreloadUserInfo();
                                           await App.Instance.CheckContactConsentAcceptationToPermitMemberAccess(gotoHomePage, true);
                                       },
                                                () =>
                                                {
                                                    AppSettings.Instance.CurrentLanguageCode = profileInfo.LanguagePreference;
                                                    App.Instance.ReloadApp();
                                                },
                                                OK: Message.ReloadLater,
                                                Cancel: Message.ReloadNow);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set to true when a native Facebook sign-in starts.
        /// </summary>
        public bool IsLoginFacebook { private set; get; }

        public async Task FbSignInButtonAsync_Clicked(object sender, EventArgs e)
        {
            // IsUseFBSDK starts as true, so the native SDK path is taken. The web page path runs
            // only when that property is false.
            if (IsUseFBSDK)
            {
                IsLoginFacebook = true;
                // Removing before adding keeps a single subscription even when the button is
                // tapped more than once.
                App.Instance.FacebookLoginHandler -= FacebookLoginReceived;
                App.Instance.FacebookLoginHandler += FacebookLoginReceived;
                Hardware.RequestLoginFacebook();
            }
            else
            {
                await OpenPageAsync(new LoginFacebookPage { IsLogin = true });
            }

        }

        private async void FacebookLoginReceived(string t)
        {
            // Turns the handler's callback into the awaited Facebook login flow.
            await HandleFbLoginAsync(t);
        }

        public async Task AppleSignInButtonAsync_Clicked(object sender, EventArgs e)
        {
             // Starts the same Facebook sign-in as FbSignInButtonAsync_Clicked. It subscribes an
             // anonymous handler that calls HandleFbLoginAsync directly, instead of
             // FacebookLoginReceived.
             if (IsUseFBSDK)
            {
                IsLoginFacebook = true;
                App.Instance.FacebookLoginHandler += async (t) =>
                {
                   await HandleFbLoginAsync(t);
                };
                Hardware.RequestLoginFacebook();
             }
            else
            {
                await OpenPageAsync(new LoginFacebookPage { IsLogin = true });
            }    
        }

        private async Task HandleFbLoginAsync(string accessToken)
        {

            // An empty token starts no login, but the handler is still removed below.
            if (!string.IsNullOrEmpty(accessToken))
            {
                await LoginWithFacebookAsync(accessToken);
            }
            // Unsubscribing after each result means the next sign-in tap must subscribe again
            // before it can receive a token.
            App.Instance.FacebookLoginHandler -= FacebookLoginReceived;
        }

        private bool IsUseFBSDK { get; set; } = true;

        public async Task LoginButtonHandleAsync_Clicked(object sender, EventArgs e)
        {
            // Any previous error text is hidden before the new attempt, so only messages from this
            // attempt remain visible.
            View.HideLoginError();
            await LoginAsync(View.Username, View.Password, View.FacebookToken);
        }
    }
}
