/*
 * Builds one tab-bar cell in an absolute layout: a background box, an icon, a title, and on top a
 * transparent box that takes taps and forwards the cell index and menu item to MenuTappedHandler.
 * Setting IsSelected re-themes the title through a different control id, switches the icon between
 * the item's normal and selected names, and either themes or clears the background. The owner sets
 * IsSelected on each cell to move the highlight.
 */
using System;
using System.Linq;
using FFImageLoading.Forms;
using Wallet.Models;
using Wallet.Helpers;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Views.Custom
{
    public class MenuItemLayout : CustomAbsoluteLayout
    {
        public MenuHandler MenuTappedHandler;
        /// <summary>
        /// Position of this cell in the owning bar; it is -1 until the constructor assigns it.
        /// </summary>
        public int Index = -1;
        CustomBoxView selectedBackgroundBox;
        bool isSelected = false;

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            // Every assignment, even of an unchanged value, reapplies the selected or unselected
            // look.
            set
            {
                isSelected = value;
                UpdateSelectedUI();
            }
        }

        CustomLabel label;
        CachedImage image;
        MenuItem menuItem;
        public MenuItemLayout(int index, MenuItem menuItem) : base(null, null)
        {
            this.PageId = "CommonPage";
            this.menuItem = menuItem;
            Index = index;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.Fill;

            selectedBackgroundBox = new CustomBoxView("Home_SelectedTab", PageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            // The proportional rectangle (0,0,1,1) with all flags stretches the box over the whole
            // cell.
            Children.Add(selectedBackgroundBox, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            image = new CachedImage()
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 90,
                WidthRequest = 90,
                DownsampleToViewSize = true,
                LoadingPriority = FFImageLoading.Work.LoadingPriority.Highest,
            };
            // With all flags proportional, the icon is centred horizontally, placed near the top,
            // and takes 60% of the cell's width and height.
            Children.Add(image, new Rectangle(0.5, 0.1, 0.6, 0.6), AbsoluteLayoutFlags.All);

            label = new CustomLabel("Home_TabBarTitle", PageId)
            {
                Text = menuItem.Title,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End
            };

            // The title spans the full width and half the height, anchored near the bottom, with
            // its text aligned to the end.
            Children.Add(label, new Rectangle(0.5, 0.9, 1, 0.5), AbsoluteLayoutFlags.All);

            var box = new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };

            var tapGestureRecognizer = new TapGestureRecognizer()
            {
                Command = new Command((obj) =>
                {
                    if (MenuTappedHandler != null)
                    {
                        MenuTappedHandler(Index, this.menuItem);
                    }
                })
            };
            box.GestureRecognizers.Add(tapGestureRecognizer);
            box.IsEnabled = true;
            // Added last so it sits above the other children and receives taps for the whole cell.
            Children.Add(box, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // Set only after the label and image exist, because UpdateSelectedUI uses both.
            this.IsSelected = menuItem.IsSelected;
        }

        void UpdateSelectedUI()
        {
            if (isSelected)
            {
                label.ControlId = "Home_TabBarTitle_Selected";
                ThemeHelper.ApplyTheme(label);
                if (menuItem.MenuType == MenuType.MENU_INTERNAL)
                {
                    // For internal items, an http-prefixed name loads the icon from that URI; any
                    // other name is resolved through the theme's image resources.
                    if (menuItem.IconNameSelected.StartsWith("http"))
                    {
                        image.Source = ImageSource.FromUri(new Uri(menuItem.IconNameSelected));
                    }
                    else
                    {
                        image.Source = ThemeHelper.ImageResourceForImageName(menuItem.IconNameSelected);
                    }
                }
                else
                {
                    // Other menu types pass the name string straight to Source, relying on the
                    // implicit string-to-ImageSource conversion.
                    image.Source = menuItem.IconNameSelected;
                }

                ThemeHelper.ApplyTheme(selectedBackgroundBox);
            }
            else
            {
                label.ControlId = "Home_TabBarTitle";
                ThemeHelper.ApplyTheme(label);
                if (menuItem.MenuType == MenuType.MENU_INTERNAL)
                {
                    if (menuItem.IconName.StartsWith("http"))
                    {
                        image.Source = ImageSource.FromUri(new Uri(menuItem.IconName));
                    }
                    else
                    {
                        image.Source = ThemeHelper.ImageResourceForImageName(menuItem.IconName);
                    }
                }
                else
                {
                    image.Source = menuItem.IconName;
                }

                // Unselected cells clear the background to transparent instead of applying its
                // theme.
                selectedBackgroundBox.Color = Color.Transparent;
            }
        }
    }
}
