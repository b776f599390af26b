/*
 * Game page contract that adds success, failure and how-to-play dialogs to the header page view.
 */
using Wallet.ViewModels;

namespace Wallet
{
    public interface IGameView : IHeaderBasePageView
    {
        void ShowDialogSuccess(string message);
        void ShowDialogFailed(string message);
        void ShowDialogHowToPlay(string how_to_play, string term_and_conditions);
    }
}
