/*
 * Drives the Facebook sign-in screen. It fetches a profile for an access token and hands it to the
 * view, or logs in with the token, stores the returned user info, records a tracking event and
 * shows the logged-in home page. Both operations show the loading screen first. On failure they
 * send an exception report and hide it again.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Utils;
using Xamarin.Forms;

namespace Wallet.ViewModels
{
    public class FacebookViewModel : HeaderBasePageViewModel<IFacebookView>
    {
        public async Task GetFacebookProfileAsync(string accessToken)
        {
            View.ShowLoadingScreen(true);
            try
            {
                var response = await WalletService.GetFacebookProfile(accessToken);
                // Copies the token onto the profile response before passing it to the view.
                response.Token = accessToken;
                // On success the loading screen is not hidden here; only the error path hides it.
                await View.GetFacebookProfileFinishedAsync(response);
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
            }
        }

        public async Task LoginWithFacebookAsync(string accessToken)
        {
            View.ShowLoadingScreen(true);
            try
            {
                var response = await WalletService.LoginWithFacebook(accessToken);
                // User info is stored before the tracking event and navigation, so both run with
                // the user already set.
                App.Instance.AppSettings.UserInfo = response;
                // Sent only if the server's tracking settings allow Login_Facebook.
                TrackingManager.GetInstance().Login_Facebook();
                App.Instance.ShowLoggedInHomePage();
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
                View.ShowLoadingScreen(false);
            }
        }

        /// <summary>
        /// Hides the loading screen and shows the generic "something wrong" error on the view.
        /// </summary>
        private void ShowError()
        {
            View.ShowLoadingScreen(false);
            View.DisplayLoadError(Errors.SomethingWrong());
        }
    }
}
