/*
 * Voucher list page that shows its tab bar only when the QuickMenu_SubLevel control is configured
 * visible, then defers to the base.
 */
using Wallet.Views;

namespace Wallet.Scenes.VoucherList
{
   internal class VoucherListPageWOTabBar : VoucherListPage
    {
        protected override void AddTabBar()
        {
            var layout = new Wallet.Views.Custom.CustomStackLayout("QuickMenu_SubLevel", pageId);
            ShouldShowTabBar = layout.IsVisible;
            base.AddTabBar();
        }
    }
}
