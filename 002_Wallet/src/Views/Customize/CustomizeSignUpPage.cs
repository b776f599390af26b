/*
 * Defines a sign-up page type that adds nothing to the base SignupPage.
 */
using Wallet;
using Wallet.Views;
using Wallet.Views.Customize;

namespace Wallet.Views.Customize
{
    public class CustomizeSignUpPage : SignupPage
    {
		/// <summary>
		/// Only forwards to the base constructor, so it behaves exactly like SignupPage.
		/// </summary>
		public CustomizeSignUpPage() : base()
		{
		}
    }
}
