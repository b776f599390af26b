/*
 * News listing contract receiving CarouselImage results, like GetNewsListing returns, plus
 * empty-state and refresh indicator.
 */
using System.Collections.Generic;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;

namespace Wallet.Scenes.NewsListing
{
    public interface INewsListingView : IHeaderBasePageView
    {
        void LoadDataFinished(IList<CarouselImage> result);
        void DisplayEmpty();
        void ShowPullToRefresh(bool isShow);
    }
}
