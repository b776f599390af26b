/*
 * Loads, shows and saves a customized profile and changes the password, all through
 * ICustomizeProfileView. LoadData returns the fetched profile, or null after reporting a failure.
 * FinishLoadData turns that result into either GetProfileFinished or an InternalError display.
 */
using System;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;

namespace Wallet.ViewModels.Customize
{
	public class CustomizeProfileViewModel : HeaderBasePageViewModel<ICustomizeProfileView>
	{
		public void FinishLoadData (CustomizeProfileResponse result)
		{
			if (result != null)
			{
				View.GetProfileFinished (result);
			} else
			{
				View.DisplayLoadError (Errors.InternalError ());
			}
		}

		public async Task<CustomizeProfileResponse> LoadData ()
		{
			// The loading message is shown here and hidden before returning, whether or not the
			// fetch threw.
			View.ShowLoading (true, Message.LoadingProfile);

			CustomizeProfileResponse result = null;

			try {
				result = await WalletService.GetCustomizeProfileInfo ();
			} catch (Exception exception) {
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport ();
			}

			View.ShowLoading (false);

			return result;
		}

		public async void UpdateProfileInfo ()
		{
			View.ShowLoading (true);

			try {
				// The update body is read from the view before validation, but it is sent only if
				// validation passes.
				UpdateCustomizeProfileBody customUpdateProfileBody = View.GetUpdateCustomizeProfileBody ();

				if (View.Validate ()) {
					await WalletService.UpdateCustomizeProfile (customUpdateProfileBody);
					View.UpdateProfileFinished ();
				}
			} catch (Exception exception) {
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport ();
			}

			View.ShowLoading (false);
		}

		public async Task UpdatePassword ()
		{
			// Offline, the method returns before any loading screen appears.
			if (!WalletService.CheckNetworkConnectivity ())
			{
				return;
			}

			View.ShowLoading (true);
			try {
				if (View.ValidatePassword ()) {
					ChangePasswordBody body = View.GetChangePasswordBody ();

					// A null body after validation skips the request and UpdatePasswordFinished,
					// and the loading screen is still hidden.
					if (body != null) {
						await WalletService.ChangePassword (body.OldPassword, body.Password);

						View.UpdatePasswordFinished ();
					}
				}
			} catch (Exception exception) {
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport ();
			}

			View.ShowLoading (false);
		}
	}
}
