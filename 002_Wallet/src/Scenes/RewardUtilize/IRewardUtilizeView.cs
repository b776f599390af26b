/*
 * Reward-code view: lays out content, toggles loading, reports success or an Error.
 */
using Wallet.Models;
using Wallet.ViewModels;

namespace Wallet.Scenes.RewardUtilize
{
    public interface IRewardUtilizeView : IHeaderBasePageView
    {
        void SetUpLayout(UtilizeRewardCodeResponse data);
        void ShowLoading(bool isShow);
        void OnSuccessed();
        void OnFailed(Error err);
    }
}
