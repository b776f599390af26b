/*
 * Facebook flow contract: handles a fetched FacebookProfile asynchronously and shows link dialogs.
 */
using System.Threading.Tasks;
using Wallet.Models;

namespace Wallet.ViewModels
{
    public interface IFacebookView : IHeaderBasePageView
    {
        Task GetFacebookProfileFinishedAsync(FacebookProfile facebookProfile);
        /// <summary>
        /// Returns void despite the name, so callers cannot await it.
        /// </summary>
        void ShowNewsAndPromotionsAsync(string brandCode);
        void ShowAddLinkDialog(string accessToken);
    }
}
