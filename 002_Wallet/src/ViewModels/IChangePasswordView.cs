/*
 * The change-password view supplies Email and shows loading, errors and the submit outcome.
 */
namespace Wallet.ViewModels
{
    public interface IChangePasswordView : IHeaderBasePageView
    {
        string Email { get; }
        void ShowError(string errMsg);
        void ShowLoading();
        void HideLoading();
        void SubmitSuccess();
        void SubmitFailure();
    }
}
