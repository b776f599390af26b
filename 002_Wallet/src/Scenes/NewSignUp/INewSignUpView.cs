/*
 * Sign-up contract: reports whether a confirm popup is enabled and shows it.
 */
using Wallet.Models.Network.Requests;
using Wallet.ViewModels;

namespace Wallet.Scenes.NewSignUp
{
    public interface INewSignUpView : IHeaderBasePageView
    {
        bool EnableConfirmPopup();
        void ShowConfirmPopup(SignupBody signupBody);
    }
}
