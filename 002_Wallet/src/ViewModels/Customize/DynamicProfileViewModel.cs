/*
 * Directs ProfileViewModel's profile fetch and update to the demo profile endpoints. A failed
 * fetch returns null without reporting, while update exceptions pass to the caller.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;

namespace Wallet.ViewModels.Customize
{
	public class DynamicProfileViewModel : ProfileViewModel
	{
		public override async Task<ProfileInfoResponse> CallGetProfileServiceAsync ()
		{
			try
			{
				return await WalletService.GetDemoProfileInfo();
			}
			catch(Exception)
			{
			}

			return null;
		}

		protected override async Task CallUpdateProfileAsync (UpdateProfileBody body)
		{
			await WalletService.UpdateDemoProfileInfo (body);
		}
	}
}
