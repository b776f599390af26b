/*
 * Drives account signup: form validation, an optional confirmation popup, a reCAPTCHA-wrapped
 * submission and navigation after signup, plus loading of the Facebook profile and the signup-form
 * content. SignupAsync validates the form, then either shows the confirm popup or calls
 * ConfirmSignUpAsync, which runs PerformSignUpAsync through the reCAPTCHA manager.
 * PerformSignUpAsync uses the Apple fields to choose between an Apple external signup and an
 * internal one. It stores the returned login response in app settings and hands off to
 * SignUpCompletionHandler. The protected signup methods are virtual hooks that subclasses can
 * replace.
 */
using Wallet.Helpers;
using System;
using System.Threading.Tasks;
using Wallet.Utils;
using Plugin.SimpleLogger;
using System.Net.Http;
using Refit;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Base;

namespace Wallet.ViewModels
{
    public class SignupViewModel : HeaderBasePageViewModel<ISignupView>
	{
        /// <summary>
        /// Apple signup is used only when this token is non-empty and IsAppleDataSynced is true.
        /// EnabledAppleDataSynced and DisabledAppleDataSynced always set the two together.
        /// </summary>
        private string AppleToken = "";
		private bool IsAppleDataSynced = false;

		public bool IsEnabledAppleAccount()
		{
			return (IsAppleDataSynced && !string.IsNullOrEmpty(AppleToken));
		}

		public void EnabledAppleDataSynced(string _appleToken)
		{
			AppleToken = _appleToken;
			IsAppleDataSynced = true;
		}

		public void DisabledAppleDataSynced()
		{
			AppleToken = "";
			IsAppleDataSynced = false;
		}

        public async void GetFacebookProfile(string accessToken)
        {
            this.View.ShowLoadingScreen(true);
			try
			{
				var profile = await WalletService.GetFacebookProfile(accessToken);
				// The access token is copied onto the profile so the view receives it along with
				// the profile fields.
				profile.Token = accessToken;
				View.GetFacebookProfileFinished(profile);
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
            this.View.ShowLoadingScreen(false);
        }

		public virtual async void GetSignupFormContentAsync()
		{
            SignUpContentResponse result = null;
			try
			{
				result = await LocalCache.GetInstance().GetSignUpFormContent();
				App.Instance.SignUpContent = result;
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}

            // Called even when loading failed, so in that case the view receives null and must
            // handle it.
            View.FillContentSectionCheckbox(result);
		}

        private async Task PerformSignUpAsync()
        {
            View.ShowLoading(true);
			try
			{
                bool signupComplete = false;
                LoginResponse response = null;

				// Same test as IsEnabledAppleAccount.
				if (IsAppleDataSynced && !string.IsNullOrEmpty(AppleToken))
				{
                    response = await ExternalSignup(View.CreateEXternalSignupBody(MediaCode.Apple, AppleToken));
				}
				else
				{
                    response = await InternalSignup(View.CreateSignupBody());
				}

                if (response != null)
                {
                    App.Instance.AppSettings.UserInfo = response;
					TrackingManager.GetInstance().Member_Login("Login by SignUp");
                    signupComplete = true;
                    SignUpCompletionHandler();
                }
				// A null response from either path ends up here and shows the signup-failed error.
				if (!signupComplete)
				{
					View.DisplayLoadError(Errors.SignUpFailed());
				}
			}
			catch (ApiException err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();

				// The report is sent first; HandleApiException then hides the loading screen and
				// shows the mapped service error.
				HandleApiException(err);
			}
			catch (HttpRequestException err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
				
				this.View.ShowLoadingScreen(false);
				View.DisplayLoadError(Errors.NetworkIssue());
			}
			catch (InvalidOperationException err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
				
				this.View.ShowLoadingScreen(false);
                // The exception's own message is shown to the user through the invalid-operation
                // error.
                View.DisplayLoadError(Errors.InvalidOperation(err.Message));
			}
			catch (TaskCanceledException err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
                this.View.ShowLoadingScreen(false);
				// A cancelled or timed-out request shows the request-timeout error.
				View.DisplayLoadError(Errors.RequestTimeOut());
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
				
				this.View.ShowLoadingScreen(false);
				View.DisplayLoadError(Errors.SomethingWrong());
			}
			View.ShowLoading(false);
		}

        public async Task ConfirmSignUpAsync()
        {
			try
			{
                // PerformSignUpAsync is passed as a delegate, so signup runs only when the
                // reCAPTCHA manager invokes it. PerformSignUpAsync catches its own exceptions, so
                // those that reach this catch come from the manager, and their message is shown in
                // a popup.
                await ReCaptchaServiceManager.GetInstance().ExcuteWithAsync(PerformSignUpAsync);
			}
			catch (Exception validateException)
			{
                View.ShowPopupMessage(validateException.Message, null, null, "", "");
			}
        }

        public virtual async Task SignupAsync()
        {
            if (!(View.Validate()))
            {
                return;
            }

			if (View.EnableConfirmPopup())
			{
                // With the confirm popup enabled, signup stops here; this path does not call
                // ConfirmSignUpAsync.
                View.ShowConfirmPopup(View.CreateSignupBody());

				return;
			}

			await ConfirmSignUpAsync();
        }

        private void SignUpCompletionHandler()
        {
            // Example: the user picked a language code different from the current one. It is
            // saved, and the popup offers reload later, which opens the logged-in home page, or
            // reload now, which reloads the app. An empty or unchanged code goes straight to the
            // home page.
            if (!string.IsNullOrEmpty(View.SelectedLanguageCode)
                && !Wallet.Models.AppSettings.Instance.CurrentLanguageCode.Equals(View.SelectedLanguageCode))
            {
                Wallet.Models.AppSettings.Instance.CurrentLanguageCode = View.SelectedLanguageCode;

                View.ShowPopupMessage(Message.ProfileUpdateSuccess + "\n" + Message.ReloadAppConfirm, () =>
                {
                    App.Instance.ShowLoggedInHomePage();
                }, () =>
                {
                    App.Instance.ReloadApp();
                }, Message.ReloadLater, Message.ReloadNow);
            }
            else
            {
                App.Instance.ShowLoggedInHomePage();
            }
        }

        protected virtual async Task<LoginResponse> ExternalSignup(ExternalSignupBody body)
		{
            // Returns a null response, which PerformSignUpAsync reports as a failed signup unless
            // a subclass overrides this method.
            return await Task.FromResult((LoginResponse)null);
		}

        protected virtual async Task<LoginResponse> InternalSignup(SignupBody body)
		{
            return await WalletService.Signup(body);
		}

        protected virtual async Task<LoginResponse> InternalSignupWithFacebook(SignupBody body)
		{
			return await WalletService.SignupWithFacebook(body);
		}

        public virtual async Task SignupWithFacebookAsync()
        {
            View.ShowLoading(true);
			try
			{
				if (View.Validate())
				{
					var request = View.CreateSignupBody();
					var result = await InternalSignupWithFacebook(request);
					if (result != null)
					{
						App.Instance.AppSettings.UserInfo = result;
						TrackingManager.GetInstance().Login_Facebook();
						View.SignupWithFacebookFinished(result);
					}
					else
					{
						// A null result shows the no-data signup error rather than signup-failed.
						View.DisplayLoadError(Errors.SignUpNoData());
					}
				}
				else
				{
					// An invalid form ends with the indicator hidden and no error shown from this
					// method.
					View.ShowLoading(false);
				}
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoading(false);
        }
	}
}
