/*
 * Overrides the three request steps of SignupViewModel so that external, form and Facebook signups
 * call the Customize endpoints and return their login responses.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Base;
using Wallet.Models.Network;

namespace Wallet.ViewModels.Customize
{
	public class CustomizeSignUpViewModel : SignupViewModel
	{
		protected override async Task<LoginResponse> ExternalSignup (ExternalSignupBody body)
		{
			return await WalletService.CustomizeExternalSignup (body);
		}

		protected override async Task<LoginResponse> InternalSignup (SignupBody body)
		{
			return await WalletService.CustomizeSignup (body);
		}

		protected override async Task<LoginResponse> InternalSignupWithFacebook (SignupBody body)
		{
			return await WalletService.CustomizeSignupWithFacebook (body);
		}
	}
}
