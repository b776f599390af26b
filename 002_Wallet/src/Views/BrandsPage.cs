/*
 * Shows the brand list either as a two-column grid or as stacked full-width image tiles, chosen by
 * an app config flag. The first OnAppearing shows a loading screen and asks the view model for
 * brands. ReloadData builds the chosen layout from viewModel.BrandsItem; the size handler calls it
 * once, when both a positive width and brand data are present. Selections from either layout go to
 * viewModel.BrandSelectedHandler, and ShowDetailPageAsync pushes the detail page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Controls;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class BrandsPage : HeaderBasePage<IBrandsPageView, BrandsPageViewModel>, IBrandsPageView
    {
        public CustomLabel TitleLabel;

        GridView brandsGridView;
        ScrollView tileScrollView;
        bool isFirstLoad = true;
        double viewWidth = -1;
        bool didBuildUI = false;

        protected override string pageId
        {
            get { return "BrandsPage"; }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();

            // Tile sizes depend on viewWidth, so building waits for a real width. Each size change
            // rechecks the conditions until the first build happens, and didBuildUI then stops
            // further automatic rebuilds.
            SizeChanged += (sender, e) =>
            {
                viewWidth = Width;
                if (viewWidth > 0 && !didBuildUI && viewModel.BrandsItem != null)
                {
                    ReloadData();
                    didBuildUI = true;
                }
            };

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = this.pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            TitleLabel = new CustomLabel("TitleLabel", pageId)
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            contentContainer.Children.Add(TitleLabel);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isFirstLoad)
            {
                isFirstLoad = false;
                ShowLoadingScreen(true);
                viewModel.GetBrands();
            }

            //Show error message if network not available
            if (!WalletService.CheckNetworkConnectivity())
            {
                // The network check runs on every appearance. Returning false makes the 100 ms
                // timer fire once, so the error is shown a single time per appearance.
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () => {
                    DisplayLoadError(Errors.NetworkIssue());
                    return false;
                });
            }
        }

        void BuildGridView()
        {
            // Removes the previous grid so that calling ReloadData again replaces the grid instead
            // of stacking a second one.
            if (brandsGridView != null)
            {
                contentContainer.Children.Remove(brandsGridView);
                brandsGridView = null;
            }

            var brandGridViewCell = new DataTemplate(typeof(Views.ViewCells.BrandCell));

            // Items are half the screen width wide and a quarter high. For example, a 375 screen
            // gives 187.5 by 93.75, which is two tiles per row at 2:1.
            brandsGridView = new CustomGridView("Brand_GridView", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemWidth = App.ScreenWidth/2,
                ItemHeight = App.ScreenWidth/4,
                ItemTemplate = brandGridViewCell
            };
                
            brandsGridView.ItemSelected += viewModel.BrandSelectedHandler;
        }

        View CreateFullWidthTile(BrandInfo item)
        {
            var layoutContainer = new CustomFrame("TileLayout", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            var hmargin = layoutContainer.Margin.HorizontalThickness / 2;
            double imageHeight = 0;
            // The tile keeps the image's aspect ratio across the view width. For example, 800 high
            // by 400 wide at viewWidth 375 gives 750. If either dimension is 0, it falls back to
            // half the width, here 187.5.
            if (item.ImageWidth == 0 || item.ImageHeight == 0)
            {
                imageHeight = viewWidth/2;
            }
            else
            {
                imageHeight = (item.ImageHeight / item.ImageWidth) * viewWidth;
            }
            // hmargin is half the frame's total horizontal margin, so this subtracts the full left
            // plus right margin; the height is not reduced.
            layoutContainer.WidthRequest = viewWidth - (2 * hmargin);
            layoutContainer.HeightRequest = imageHeight;

            //Create image
            var image = new FFImageLoading.Forms.CachedImage() { Aspect = Aspect.AspectFill };
            image.GestureRecognizers.Add(new TapGestureRecognizer() {
                Command = new Command((obj) =>{
                    // Reuses the grid's selection handler, passing a null sender and this tile's
                    // BrandInfo as the item.
                    viewModel.BrandSelectedHandler(null, item);
                })
            });
            image.Source = item.LogoImageUrl;
            layoutContainer.Content = image;
            return layoutContainer;
        }

        void BuildFullWidthTiles(IList<BrandInfo> items)
        {
            // Removes the previous tile scroll view before rebuilding, for the same reason as in
            // BuildGridView.
            if (tileScrollView != null)
            {
                contentContainer.Children.Remove(tileScrollView);
                tileScrollView = null;
            }

            var contentLayout = new CustomStackLayout("ScrollContentLayout", pageId)
            {
                Spacing = 0
            };
            foreach (var item in items)
            {
                contentLayout.Children.Add(CreateFullWidthTile(item));
            }
            tileScrollView = new ScrollView();
            tileScrollView.Content = contentLayout;

            contentContainer.Children.Add(tileScrollView);
        }

        public override IBrandsPageView GetMvvmView()
        {
            return this;
        }

        public void ReloadData()
        {
            // The full-width layout returns early, so the grid is never built in that mode.
            if (App.Instance.appConfig.IsBrandTileFullWidth)
            {
                BuildFullWidthTiles(viewModel.BrandsItem);
                return;
            }

            BuildGridView();
            // The grid is attached before its items are assigned; BuildGridView itself does not
            // add it to the container.
            contentContainer.Children.Add(brandsGridView);
            brandsGridView.ItemsSource = viewModel.BrandsItem;
        }

        public virtual async Task ShowDetailPageAsync(string brandCode, string brandName)
        {
            // Opens the detail page with the selected brand's code and name.
            var brandDetailPage = new BrandDetailPage(brandCode, brandName);
            await OpenPageAsync(brandDetailPage);
        }
    }
}
