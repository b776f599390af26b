using Wallet.ViewModels;

namespace Wallet.Views
{
    public interface IWebViewPage : IHeaderBasePageView
    {
    }
}
