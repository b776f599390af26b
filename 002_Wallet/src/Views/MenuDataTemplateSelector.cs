/*
 * Picks a row template for menu items: header-type items get MenuHeaderCellTemplate, and every
 * other MenuType gets MenuCellTemplate.
 */
using Wallet.Models;
using Wallet.Scenes.ChangeTheme;
using Wallet.Views.Custom;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views
{
    public class MenuDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MenuCellTemplate { get; set; }

        public DataTemplate MenuHeaderCellTemplate { get; set; }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a MenuItem throws InvalidCastException, and a null item throws
            // when MenuType is read.
            MenuItem menuItem = (MenuItem)item;
            return menuItem.MenuType != MenuType.MENU_HEADER ? MenuCellTemplate : MenuHeaderCellTemplate;
        }
    }
}
