/*
 * Declares the forgot-password page's loading, submit result, email validation and error display
 * members beyond the shared header page.
 */
namespace Wallet.ViewModels
{
    public interface IForgotPasswordView : IHeaderBasePageView
    {
        void showLoading();
        void hideLoading();
        void submitSuccess();
        void submitFailure();
        bool validate(string email);
        void ShowError(string error);
    }
}
