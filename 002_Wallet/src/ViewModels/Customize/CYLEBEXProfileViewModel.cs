/*
 * Extends ProfileViewModel with a customized profile fetch and an update that changes the password
 * before saving the profile.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;

namespace Wallet.ViewModels.Customize
{
	public class CYLEBEXProfileViewModel : ProfileViewModel
	{
		public CYLEBEXProfileViewModel ()
		{
		}

		public async Task<CustomizeProfileResponse> GetData()
		{
			try
			{
				// On any exception, the details go to the app's exception report and the caller
				// gets null.
				return await WalletService.GetCustomizeProfileInfo();
			}
			catch (Exception exception)
			{
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
				return null;
			}

		}

		public override async void UpdateProfileInfo ()
		{
			View.ShowLoading (true);

			try {
				if (View.Validate ()) {

					// The profile is saved only after validation passes and UpdatePassword returns
					// true. If View is not an IWCTProfileView, the cast throws and the exception
					// is reported like any other.
					if (await UpdatePassword ()) {
						UpdateCustomizeProfileBody customUpdateProfileBody = ((IWCTProfileView)View).GetUpdateCustomizeProfileBody ();
						await WalletService.UpdateCustomizeProfile (customUpdateProfileBody);
						View.UpdateProfileFinished ();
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
