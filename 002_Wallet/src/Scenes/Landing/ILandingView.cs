/*
 * Header page view extended only with ShowAddAppleLinkDialog.
 */
using Wallet.ViewModels;

namespace Wallet.Scenes.Landing
{
    public interface ILandingView : IHeaderBasePageView
    {
        void ShowAddAppleLinkDialog();
    }
}
