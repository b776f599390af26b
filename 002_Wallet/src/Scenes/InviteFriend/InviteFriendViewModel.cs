/*
 * Fetches the invite-friend content and passes it to the view. Without network it returns before
 * showing the loading screen or calling the view. A failed request passes null, so the page shows
 * its error popup. The loading screen is hidden only after the layout is built.
 */
using System;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.ViewModels;

namespace Wallet.Scenes.InviteFriend
{
    public class InviteFriendViewModel : HeaderBasePageViewModel<IInviteFriendView>
    {
        public InviteFriendViewModel()
        {
        }

        public async Task GetInviteFriendContent()
        {
            if (!WalletService.CheckNetworkConnectivity())
                return;
            View.ShowLoadingScreen(show: true);
            InviteFriendContentResponse result = null;
            try
            {
                result = await WalletService.GetInviteFriendContent();
            }
            catch (Exception)
            {
                result = null;
            }

            View.SetUpLayout(result);
            View.ShowLoadingScreen(show: false);
        }
    }
}
