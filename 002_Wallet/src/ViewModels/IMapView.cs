/*
 * Map page-view marker interface that adds nothing to IHeaderBasePageView.
 */
namespace Wallet.ViewModels
{
    public interface IMapView : IHeaderBasePageView
    {
    }
}
