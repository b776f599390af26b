/*
 * Sends forgot-password requests by email or by mobile number, checks the one-time code the user
 * then enters and reports results through INewForgotPasswordView. Each request method reads the
 * email, dial code or number that the page's Validate left in App.Instance, so those values must
 * be set first. ForgotPasswordHandler and ValidateOtp follow the same pattern: they stop without a
 * network, show loading, call WalletService, map exceptions to view errors and hide loading. The
 * back-to-login methods choose between the sign-up login page, a fresh login page and a pop.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using Wallet.Utils;
using Wallet.Models;
using Wallet.Views.Custom;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.ViewModels;

namespace Wallet.Scenes.NewForgotPassword
{
    public class NewForgotPasswordViewModel: HeaderBasePageViewModel<INewForgotPasswordView>
    {
        /// <summary>
        /// Request a password reset by email or by mobile number
        /// </summary>
        /// <param name="email"></param>
        /// <param name="countryCode"></param>
        /// <param name="mobileNumber"></param>
        private async void ForgotPasswordHandler(string email = "", string countryCode = "", string mobileNumber = "")
        {
            // With no connectivity it returns before the loading screen appears, so there is
            // nothing to hide.
            if (!WalletService.CheckNetworkConnectivity())
                return;

            ShowLoadingScreen();

            try
            { 
                bool success = true;
                if (String.IsNullOrEmpty(email))
                {
                    success = await WalletService.ForgotPasswordV2_ByMobile(countryCode, mobileNumber);
                }
                else
                {
                    success = await WalletService.ForgotPasswordV2_ByEmail(email);
                }

                // A false result raises no message; only the loading screen is hidden.
                if (success)
                {
                    View.ForgotPasswordSuccessfully();
                }
            }
            catch (Refit.ApiException apiCode)
            {
                // API errors carry a server message that the page shows inline, or the page opens
                // the record-not-found page instead.
                View.ShowError(WalletService.GetErrorCode(apiCode).Message);

                //hide loading
                View.ShowLoadingScreen(false);
                // Returns early after hiding the loading screen itself; the other catches fall
                // through to the shared hide below.
                return;
            }
            catch (InvalidOperationException ex)
            {
                View.DisplayLoadError(Errors.InvalidOperation(ex.Message));
            }
            catch (HttpRequestException hrex)
            {
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (TaskCanceledException tex)
            {
                // A cancelled request is reported as a timeout.
                View.DisplayLoadError(Errors.RequestTimeOut());
            }
            catch (Exception ex)
            {
                View.DisplayLoadError(Errors.SomethingWrong());
            }

            //hide loading
            View.ShowLoadingScreen(false);
        }

        public void ForgotPasswordClicked_ByEmail()
        {
            ForgotPasswordHandler(App.Instance.EmailUsingToForgotPassword);
        }

        public void ForgotPasswordClicked_ByMobile()
        {
            ForgotPasswordHandler("", App.Instance.MobileCodeUsingToForgotPassword, App.Instance.MobileNumberUsingToForgotPassword);
        }

        /// <summary>
        /// Repeats the email request with the stored email.
        /// </summary>
        public void TryAgainClicked()
        {
            ForgotPasswordHandler(App.Instance.EmailUsingToForgotPassword);
        }
        /// <summary>
        /// During a sign-up flow (listSignUpPages not empty) it shows the login page with true.
        /// Otherwise it pops, unless the detail stack holds a single page, in which case it shows
        /// the login page.
        /// </summary>
        public void BackToLoginClicked()
        {
            if (App.Instance.listSignUpPages.Count > 0)
            {
                App.Instance.ShowLoginWithAccountPage(true);
                return;
            }

            //let user signin another account
            if (((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack.Count == 1)
            {
                App.Instance.ShowLoginWithAccountPage();
            }
            else
            {
                App.Instance.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Like BackToLoginClicked but never pops; outside a sign-up flow it always shows the login
        /// page.
        /// </summary>
        public void BackToLoginClicked_RecordNotFound()
        {
            if (App.Instance.listSignUpPages.Count > 0)
            {
                App.Instance.ShowLoginWithAccountPage(true);
                return;
            }

            App.Instance.ShowLoginWithAccountPage();
        }

		/// <summary>
		/// Resends by calling the mobile request again with the stored dial code and number.
		/// </summary>
		public void SendOTP()
		{
			ForgotPasswordHandler("", App.Instance.MobileCodeUsingToForgotPassword, App.Instance.MobileNumberUsingToForgotPassword);
		}

        /// <summary>
        /// Sends the stored dial code and number together with the code the user typed. On
        /// isSuccess it opens VerifyLink in the custom web view page, and a failed result only
        /// hides the loading screen. Errors follow the same mapping as ForgotPasswordHandler.
        /// </summary>
        public async void ValidateOtp(string verificationCode) {

            if (!WalletService.CheckNetworkConnectivity())
                return;

            ShowLoadingScreen();

            try
            { 
                ValidateMobileVerificationCodeResponse mValidateMobileVerificationCodeResponse = null;
                mValidateMobileVerificationCodeResponse = await WalletService.ValidateMobileVerificationCode(App.Instance.MobileCodeUsingToForgotPassword, App.Instance.MobileNumberUsingToForgotPassword, verificationCode);
                if (mValidateMobileVerificationCodeResponse.isSuccess)
                {
                    App.Instance.ShowCustomWebViewPage(mValidateMobileVerificationCodeResponse.VerifyLink);
                }
            }
            catch (Refit.ApiException apiCode)
            {
                View.ShowError(WalletService.GetErrorCode(apiCode).Message);

                //hide loading
                View.ShowLoadingScreen(false);
                return;
            }
            catch (InvalidOperationException ex)
            {
                View.DisplayLoadError(Errors.InvalidOperation(ex.Message));
            }
            catch (HttpRequestException hrex)
            {
                View.DisplayLoadError(Errors.NetworkIssue());
            }
            catch (TaskCanceledException tex)
            {
                View.DisplayLoadError(Errors.RequestTimeOut());
            }
            catch (Exception ex)
            {
                View.DisplayLoadError(Errors.SomethingWrong());
            }

            //hide loading
            View.ShowLoadingScreen(false);
        }
    }
}
