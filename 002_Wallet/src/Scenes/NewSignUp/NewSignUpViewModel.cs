/*
 * Drives the new-member sign-up flow using the shared App.Instance.SignupBody, which the page
 * fills in before any call here. CheckProfileInfo asks WalletService about the entered email and
 * mobile. A normal reply goes to the existing-member page, API error code 1000 goes on to sign-up
 * step 3, and other failures show an error. SignupAsync either hands SignupBody to the view's
 * confirmation popup or submits it directly through ConfirmSignUpAsync, which navigates to the
 * success page or reports the exception and shows an error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.ViewModels;
using Xamarin.Forms;
using Wallet.Views;
using Refit;
using Wallet.Models.Network.Responses;

namespace Wallet.Scenes.NewSignUp
{
    public class NewSignUpViewModel : HeaderBasePageViewModel<INewSignUpView>
    {
        /// <summary>
        /// Declared async void, so the caller cannot await it; the method does all its own
        /// navigation and error display.
        /// </summary>
        public async void CheckProfileInfo()
        {
            ShowLoadingScreen();
            try
            {
                var response = await WalletService.CheckProfileInfo(App.Instance.SignupBody.Email, App.Instance.SignupBody.MobileCountryCode, App.Instance.SignupBody.Mobile, "");
                App.Instance.checkProfileInfoResponse = response;
            }
            catch (Refit.ApiException ex)
            {
                HideLoadingScreen();
                // An API error with code 1000 is not shown to the user: it moves the flow on to
                // step 3, while any other API error goes to the shared HandleApiException.
                if (WalletService.GetErrorCode(ex).ErrorCode == 1000)

                {
                    App.Instance.ShowNewSignUpPage_Step3();
                }
                else
                {
                    HandleApiException(ex, true);
                }
                return;
            }
            catch (HttpRequestException)
            {
                HideLoadingScreen();
                View.DisplayLoadError(Errors.NetworkIssue());
                return;
            }
            catch (TaskCanceledException)
            {
                HideLoadingScreen();
                View.DisplayLoadError(Errors.RequestTimeOut());
                return;
            }
            catch (Exception)
            {
                HideLoadingScreen();
                View.DisplayLoadError(Errors.SomethingWrong());
                return;
            }

            // Reached only when the check returned without throwing, since every catch returns;
            // the loading screen is hidden after navigating.
            App.Instance.ShowExistingMemberPage();
            HideLoadingScreen();
        }

        public void SignUpCompletionHandler()
        { 
            App.Instance.ShowLoginWithAccountPage(true);
        }

        public virtual async Task ConfirmSignUpAsync()
        {
            ShowLoadingScreen();

            try
            {               
                // A null result from CustomizeSignup counts as a failure and leads to the
                // SignUpFailed message instead of navigation.
                var signupComplete = false;
                {
					var result = await WalletService.CustomizeSignup(App.Instance.SignupBody);
					if (result != null)
					{
						signupComplete = true;
						App.Instance.ShowNewSignUpPage_Successfully();
					}
                }

                if (!signupComplete)
                {
                    View.DisplayLoadError(Errors.SignUpFailed());
                }
            }
            catch (ApiException ex)
            {
                // Each catch first copies the exception's stack trace and message into the shared
                // ExceptionReportModel, then sends the report before showing its error.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                HandleApiException(ex, true);
            }
            catch (HttpRequestException ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (InvalidOperationException ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.InvalidOperation(ex.Message));
            }                       
            catch (TaskCanceledException ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.RequestTimeOut());
            } 
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
                View.DisplayLoadError(Errors.SomethingWrong());
            }

            // Runs on every path, including after the catches that already called
            // View.ShowLoadingScreen(false).
            HideLoadingScreen();
        }


        public virtual async Task SignupAsync()
        {            
            // When the view enables a confirmation popup, only the popup is shown and nothing is
            // submitted here; otherwise sign-up is submitted at once.
            if(View.EnableConfirmPopup())
            {
                View.ShowConfirmPopup(App.Instance.SignupBody);
            }
            else
            {
                await ConfirmSignUpAsync();
            }           
        }
    }
}
