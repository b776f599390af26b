/*
 * Header-based view model for the news detail view; it adds no members.
 */
using Wallet.Models.Network;
using Wallet.ViewModels;
using Xamarin.Forms;

namespace Wallet
{
    public class NewsDetailViewModel : HeaderBasePageViewModel<INewsDetailView>
    {
        public NewsDetailViewModel()
        {
        }
    }
}
