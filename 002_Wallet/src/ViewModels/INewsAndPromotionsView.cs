/*
 * Adds top-label, empty-message and cell-gesture members to the shared header page for news
 * listings.
 */
namespace Wallet.ViewModels
{
    public interface INewsAndPromotionsView: IHeaderBasePageView
    {
        void UpdateTopUILabels();
        void UpdateEmptyMessagePage();
        void HandleCellGesture();
    }
}
