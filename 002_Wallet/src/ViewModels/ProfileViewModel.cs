/*
 * Loads and updates the user's profile, changes the password and sends an account-deletion
 * request, reporting each outcome to the view. UpdateProfileInfo runs in this order: tracking,
 * view validation, UpdatePassword, then the profile update through the overridable
 * CallUpdateProfileAsync. Exceptions are written to the shared exception report instead of being
 * thrown to callers.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.Models.Network;
using Refit;

namespace Wallet.ViewModels
{
    public class ProfileViewModel : HeaderBasePageViewModel<IProfileView>
    {
        public void FinishLoadData(ProfileResponse result)
        {
            // A null response leaves the view untouched.
            if (result != null)
            {
                this.View.GetProfileFinished(result);
            }
        }

        public virtual async Task<ProfileInfoResponse> CallGetProfileServiceAsync()
        {
            try
            {
                return await WalletService.GetProfileInfo();
            }
            catch (Exception err)
            {
                App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
                App.Instance.SendExceptionReport();
                // Null tells the caller that the profile could not be loaded.
                return null;
            }
        }


        public virtual async void UpdateProfileInfo()
        {
            TrackingManager.GetInstance().Action_UpdateProfile();
            View.ShowLoading(true);

			try
			{
				if (View.Validate())
				{
					// The profile is sent only when the password step returns true, so a failed
					// password change stops the whole update.
					if (await UpdatePassword())
					{
						var body = View.CreateUpdateProfileBody();

                        await CallUpdateProfileAsync(body);
						View.UpdateProfileFinished();
					}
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

        public virtual async void RequestDeleteAccount()
        {
            TrackingManager.GetInstance().Action_DeleteAccount();
			View.ShowLoading(true);			

			try
			{
				// The delete request is sent as feedback built by the view, so it succeeds exactly
				// when the feedback submission does.
				await WalletService.SubmitFeedback(View.CreateSendFeedbackBody());
				
				View.RequestDeleteAccountFinished();
			}
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoading(false);

		}

		protected virtual async Task CallUpdateProfileAsync(UpdateProfileBody body)
		{
            await WalletService.UpdateProfileInfo(body);
		}

        public async Task<bool> UpdatePassword()
        {
            View.ShowLoading(true);

			try
			{
				var changePasswordRequest = View.GetChangePasswordBody();
				// A null body means no password change was requested; the method then returns true
				// without calling the service.
				if (changePasswordRequest != null)
				{
                    await WalletService.ChangePassword(changePasswordRequest.OldPassword, changePasswordRequest.Password);
					View.UpdatePasswordFinished();
				}
			}
            catch (ApiException err)
            {
                // Only an API error returns false, after HandleApiException has hidden the loading
                // screen and shown the mapped error. Any other exception is reported and still
                // yields true, so the profile update goes ahead.
                HandleApiException(err);
                return await Task.FromResult(false);
            }
			catch (Exception err)
			{
				App.Instance.ExceptionReportModel.StackTrace = err.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = err.Message;
				App.Instance.SendExceptionReport();
			}
            View.ShowLoading(false);
            return await Task.FromResult(true);
        }
    }
}
