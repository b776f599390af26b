/*
 * Lays out invite content from the InviteFriendContentResponse that GetInviteFriendContent
 * returns.
 */
using Wallet.Models;
using Wallet.ViewModels;

namespace Wallet.Scenes.InviteFriend
{
    public interface IInviteFriendView : IHeaderBasePageView
    {
        void SetUpLayout(InviteFriendContentResponse data);
    }
}
