/*
 * Page-view marker interface that adds nothing to IHeaderBasePageView.
 */
using Wallet.ViewModels;

namespace Wallet.Scenes.ChangeTheme
{
    public interface IThemeChooseView : IHeaderBasePageView
    {
    }
}
