/*
 * Fetches news items for a menu id and routes the result to the view. Null means failure, an empty
 * list shows the empty state and otherwise the items are displayed; the refresh spinner is stopped
 * afterwards.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Base;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Helpers;

namespace Wallet.Scenes.NewsListing
{
    public class NewsListingViewModel : HeaderBasePageViewModel<INewsListingView>
    {
        public NewsListingViewModel()
        {
        }

        /// <summary>
        /// Returns null on any failure, and a network error also shows the network message. The
        /// overlay is hidden here only on the failure path.
        /// </summary>
        public async Task<IList<CarouselImage>> GetNewsListing(string newsID)
        {
            IList<CarouselImage> Data = new List<CarouselImage>();
            try
            {
                Data = await WalletService.GetNewsListing (newsID);
                return Data;
            } catch (HttpRequestException)
            {
				View.DisplayLoadError(Errors.NetworkIssue());
			}
			catch (System.Exception) 
			{
			}

            this.HideLoadingScreen();
            return null;
        }

        /// <summary>
        /// A null result skips both view updates but still stops the spinner.
        /// </summary>
        public void FinishLoadData(IList<CarouselImage> result)
        {
            if (result != null)
            {
                if (result.Count == 0)
                {
                    View?.DisplayEmpty();
                }
                else
                {
                    View?.LoadDataFinished(result);
                }
            }
            View.ShowPullToRefresh(false);
        }
    }
}
