/*
 * Page-view marker interface that adds nothing to IHeaderBasePageView.
 */
using Wallet.ViewModels;

namespace Wallet.Scenes.MyPreferences
{
    public interface IMyPreferencesView : IHeaderBasePageView
    {
    }
}
