/*
 * Loads the promo page's content and verifies entered codes, reporting results to the page through
 * IRewardUtilizeView.
 */
using System;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.ViewModels;

namespace Wallet.Scenes.RewardUtilize
{
	public class RewardUtilizeViewModel : HeaderBasePageViewModel<IRewardUtilizeView>
	{
		public RewardUtilizeViewModel()
		{
		}

		public async System.Threading.Tasks.Task GetRewardUtilizeContent()
		{
			// Offline, the method returns before showing the loading screen or calling
			// SetUpLayout.
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			View.ShowLoadingScreen(true);
			UtilizeRewardCodeResponse data = null;
			try
			{
				data = await WalletService.GetUtilizeRewardCode();
			}
			catch (Exception)
			{ 
				// Any fetch failure becomes null, which SetUpLayout ignores; the loading screen is
				// still hidden afterwards.
				data = null;
			}

			View.SetUpLayout(data);
			View.ShowLoadingScreen(false);
		}

		public async System.Threading.Tasks.Task VerifyYourCodeAsync(string code)
		{
			View.ShowLoading(true);
			Models.Network.Responses.ScanForSurpriseResponse data = null;
			try
			{
				data = await WalletService.ScanForSubprise(code);

				// A null response shows no message and only hides the loading screen. Server
				// errors arrive as ApiException and are mapped to an Error for OnFailed.
				if (data != null)
				{
					View.OnSuccessed();
				}
			}
			catch (Refit.ApiException apiException)
			{
				View.OnFailed(WalletService.GetErrorCode(apiException));
			}
			catch (Exception)
			{
				// WalletService has already reported the failure and shown its error.
			}
			View.ShowLoading(false);
		}
	}
}
