/*
 * Signs users up, by form or by Facebook, against the CYLEBEX endpoints, and loads the signup
 * form's checkbox content. Both signup paths validate, build a CustomSignupBody from the view,
 * store the returned login as UserInfo, record a tracking event and then call the view's finished
 * callback. They differ in loading and error handling: the form path always hides loading at the
 * end, while the Facebook path hides it only when validation or signup fails.
 */
using System;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Base;
using System.Threading.Tasks;
using Wallet.Utils;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Refit;
using Wallet.Helpers;

namespace Wallet.ViewModels.Customize
{
	public class CYLEBEXSignUpViewModel : SignupViewModel
	{
		public override async Task SignupAsync()
		{
			View.ShowLoading(true);
			try
			{
				if (View.Validate())
				{
					bool signupComplete = false;
					CustomSignupBody body = View.CreateCustomSignupBody();

					LoginResponse result = await CustomInternalSignup(body);
					if (result != null)
					{
                        // UserInfo is stored before the view is told signup finished, so it is
                        // already set when the view handles the result.
                        App.Instance.AppSettings.UserInfo = result;
                        TrackingManager.GetInstance().Member_Login("Login by SignUp");
						signupComplete = true;
						
						View.SignupFinished(result);
					}

					// A null result shows SignUpFailed, while an exception is only reported and no
					// error is shown to the user.
					if (!signupComplete)
					{
						View.DisplayLoadError(Errors.SignUpFailed());
					}
				}
			}
			catch (Exception exception)
			{
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
			}

			View.ShowLoading(false);
		}

		public override async Task SignupWithFacebookAsync()
		{
			View.ShowLoading(true);
			try
			{
				if (View.Validate())
				{
					CustomSignupBody body = View.CreateCustomSignupBody();

                    LoginResponse result = await CustomInternalSignupWithFacebook(body);
					if (result != null)
					{
                        App.Instance.AppSettings.UserInfo = result;
                        TrackingManager.GetInstance().Login_Facebook();

						View.SignupWithFacebookFinished(result);
					}
					else
					{
						View.ShowLoading(false);
						View.DisplayLoadError(Errors.SignUpNoData());
					}
				}
				else
				{
					// In this method, only this branch and the failure paths hide the loading screen.
					View.ShowLoading(false);
				}
			}
			catch (ApiException apiException)
			{
				App.Instance.ExceptionReportModel.StackTrace = apiException.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = apiException.Message;
				App.Instance.SendExceptionReport();

				View.ShowLoading(false);
				View.DisplayLoadError(WalletService.GetErrorCode(apiException));
			}
			catch (Exception exception)
			{
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
				View.ShowLoading(false);
				View.DisplayLoadError(Errors.SomethingWrong());
			}
		}

        protected async Task<LoginResponse> CustomInternalSignup(CustomSignupBody body)
        {
			return await WalletService.CYLEBEXSignup(body);
        }

        protected async Task<LoginResponse> CustomInternalSignupWithFacebook(CustomSignupBody body)
        {
			return await WalletService.CYLEBEXSignupWithFacebook(body);
        }

        public override async void GetSignupFormContentAsync()
		{
			CYLEBEXSignUpContentResponse result = null;

			try
			{
				result = await WalletService.GetCYLEBEXSignUpFormContent();
			}
			catch (Exception exception)
			{
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
			}

			// Runs even after a failure, so the view receives null content when the request threw.
			View.FillContentSectionCheckbox(result);
		}
	}
}
