/*
 * Login screen contract: read-only entered credentials and Facebook token, plus showing or hiding
 * login errors and link dialogs.
 */
using Wallet.ViewModels;

namespace Wallet.Scenes.Login
{
    public interface ILoginView : IHeaderBasePageView
    {
        void ShowAddAppleLinkDialog();
        void ShowAddLinkDialog(string accessToken);
        void ShowLoginError(string error);
        string Password { get; }
        string Username { get; }
        string FacebookToken { get; }
        void HideLoginError();
    }
}
