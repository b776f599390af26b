/*
 * Adds inbox reload, empty-state and list refresh members to the shared header page.
 */
namespace Wallet.ViewModels
{
    public interface IMessageInboxView : IHeaderBasePageView
    {
        void ReloadData();
        void ShowEmptyUI();
        void UpdateListView();
    }
}
