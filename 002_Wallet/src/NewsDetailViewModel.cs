using Wallet.Models.Network;
using Wallet.Resx;
using Wallet.ViewModels;
using Wallet.ViewModels.NewsDetail;
using Xamarin.Forms;

namespace Wallet
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from HeaderBasePageViewModel.
    /// </summary>
    public class NewsDetailViewModel : HeaderBasePageViewModel<INewsDetailView>
    {
        public NewsDetailViewModel()
        {
        }
    }
}
