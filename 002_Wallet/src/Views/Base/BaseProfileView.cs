using Xamarin.Forms;

namespace Wallet.Views.Base
{
    /// <summary>
    /// A profile form shown inside a page. The page calls Appearing and Disappearing as it shows
    /// and hides; the screen calls (IHeaderBasePageView) go to HeaderPage and do nothing when it is
    /// null.
    /// </summary>
    public abstract class BaseProfileView : BaseContentView
    {
        protected BaseProfileView(MyAccountPage page) : base(page)
        {
        }

        public virtual void UpdateTabBarLayout()
        {
            HeaderPage?.UpdateTabBarLayout();
        }

        public virtual void UpdateUI_NumberUnreadMsg()
        {
            HeaderPage?.UpdateUI_NumberUnreadMsg();
        }
    }
}
