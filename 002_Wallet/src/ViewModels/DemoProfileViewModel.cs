/*
 * Demo variant of the profile view model: it fetches a demo profile and, on update, saves the
 * customized profile only after the password step reports success. The view must implement
 * IDemoProfileView, because the update body is taken from it by cast.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using Wallet.Helpers;
using Wallet.Views;
using Wallet.Utils;

namespace Wallet.ViewModels
{
	public class DemoProfileViewModel : ProfileViewModel
	{
		public override async Task<ProfileInfoResponse> CallGetProfileServiceAsync()
		{
			return await WalletService.GetDemoProfileInfo();
		}


		protected async Task CallUpdateProfileAsync(UpdateCustomizeProfileBody body)
		{ 
			await WalletService.UpdateCustomizeProfile(body);
		}

		/// <summary>
		/// Order matters: validation, then UpdatePassword, then the profile body. A false password
		/// result skips both the profile call and UpdateProfileFinished. Loading stays visible for
		/// the whole sequence and is hidden afterwards, including after a reported exception.
		/// </summary>
		public override async void UpdateProfileInfo()
		{
			View.ShowLoading(true);
			try
			{
				if (View.Validate())
				{
					//if first step is success, continue to update password
					var passwordUpdatedFlag = await UpdatePassword();
					if(passwordUpdatedFlag)
					{ 
						UpdateCustomizeProfileBody d = ((IDemoProfileView)View).GetUpdateCustomizeProfileBody();
						await CallUpdateProfileAsync(d);
						View.UpdateProfileFinished();
					}
				}
			}
			catch(Exception ex)
			{
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			View.ShowLoading(false);
		}
	}
}
