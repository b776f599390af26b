/*
 * Tests MenuItem. TargetType turns the full type name in TargetPageName into a page type, and is
 * null when no name is set. Items is the same list as SubMenus. The back button stays hidden on a
 * sub-menu's own address but not on pages below it.
 */
using System.Collections.Generic;
using Wallet.Models;
using Xunit;

namespace Wallet.Tests
{
    public class MenuItemTests
    {
        [Fact]
        public void TargetPageName_NamesThePageToOpen_AndTabsKeepTheBackButtonHidden()
        {
            var menu = new MenuItem("menu_brands")
            {
                TargetPageName = "Wallet.Views.BrandsPage",
                URL = "https://shop.test/home",
                SubMenus = new List<MenuItem> { new MenuItem { TargetPageName = "https://shop.test/deals" } }
            };

            Assert.Equal(typeof(Wallet.Views.BrandsPage), menu.TargetType);
            Assert.Null(new MenuItem("menu_x").TargetType);
            Assert.Same(menu.SubMenus, menu.Items);
            // The trailing slash still matches the sub-menu's address, while a longer path does
            // not.
            Assert.True(menu.IsHiddenBackButtonInWebViewPage("https://shop.test/deals/"));
            Assert.False(menu.IsHiddenBackButtonInWebViewPage("https://shop.test/deals/item1"));
        }
    }
}
