/*
 * Builds the news list screen. It creates a pull-to-refresh list whose row height comes from the
 * page width and a themed aspect ratio, shows the loading overlay and starts a keyed data load.
 * The view model fetches news for the selected menu and reports back through INewsListingView.
 * That either fills the list with an optional themed header or shows the empty state, and
 * afterwards stops the refresh spinner. Tapping a cell opens a detail page for its item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using Wallet.ViewModels;

namespace Wallet.Scenes.NewsListing
{
    public class NewsListingPage : HeaderBasePage<INewsListingView, NewsListingViewModel>, INewsListingView
    {
        /// <summary>
        /// Created in BuildListView; the INewsListingView callbacks assume it already exists.
        /// </summary>
        ScrollListView newsListView;

        protected override string pageId
        {
            get
            {
                return "NewsListingPage";
            }
        }

        protected override void CreateNewVM()
        {
            this.viewModel = new NewsListingViewModel();
        }

        /// <summary>
        /// The list is added to the container before LoadData starts, so the load callbacks have a
        /// list to fill.
        /// </summary>
        protected override void BuildContentContainer()
        {
            this.contentContainer.ControlId = "ContentContainer";
            this.contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);
            BuildListView();
            ShowLoadingScreen(true);
            LoadData(true);
            TrackingManager.GetInstance().Access_NewsListing();
        }

        /// <summary>
        /// hImage is the image height computed in BuildListView and is passed to every cell the
        /// template creates. Each cell's callback builds a NewsDetailPage for the tapped item and
        /// opens it.
        /// </summary>
        private DataTemplate CreateTemplate(int hImage)
        {
            return new DataTemplate(() =>
            {
                var viewCell = new NewsCell(hImage, pageId);

				viewCell.callBack = async (CarouselImage item) => 
				{
					var newsDetailPage = new NewsDetailPage();
                    newsDetailPage.setupLayout(item);
                    await this.OpenPageAsync(newsDetailPage);
				};

                return viewCell;
            });
        }

        protected void BuildListView()
        {
            int heightCell = NewsCell.NewsCellHeight;
            double mainPageWidth = App.Instance.MainPageWidth;
            double mainPageHeigth = App.Instance.MainPageHeight;

            // The label is only read for its themed text on this page.
            var cusLbl = new CustomLabel("ImageDisplayWithRatioAspect", pageId);
            // The default width-to-height ratio is 1.5. If the themed text does not parse, this
            // default is kept; parsing uses the invariant culture.
            float ratio = 1.5f; 
            if (!string.IsNullOrEmpty(cusLbl.Text))
            {
                try
                {
                    ratio = float.Parse(cusLbl.Text, CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
            }
            // The width is truncated to int before the margins are removed. Example: width 375, a
            // margin of 10 and ratio 1.5 give (375 - 20) / 1.5 = 236 after truncation.
            // NewsCell.OtherHeight is then added to give the row height.
            int imageHeight = (int)(((int)mainPageWidth - 2 * NewsCell.Margin) / ratio);
            int heightCellForCusLbl = (imageHeight + NewsCell.OtherHeight);
            DataTemplate dataTemplate = CreateTemplate(
                imageHeight);
            heightCell = heightCellForCusLbl;
            // Built only to take its themed background color for the list.
            CustomStackLayout headerListView = new CustomStackLayout("HomeBackground", pageId);

            // RetainElement keeps a cell per item instead of recycling cells.
            this.newsListView = new ScrollListView(ListViewCachingStrategy.RetainElement)
            {
                IsPullToRefreshEnabled = true,
                RowHeight = heightCell,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                ItemTemplate = dataTemplate,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = headerListView.BackgroundColor
            };

            // Pulling to refresh forces a reload; when offline it only stops the spinner.
            this.newsListView.Refreshing += (sender, e) =>
            {
                if (!WalletService.CheckNetworkConnectivity())
                {
                    this.newsListView.IsRefreshing = false;
                    return;
                }
                LoadData(true);

            };
            this.contentContainer.Children.Add(this.newsListView);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Builds the header from two themed labels, falling back to built-in English text when a
        /// label's themed text is empty.
        /// </summary>
        private StackLayout CreateHeader()
        {
            // Header info
            StackLayout result = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2,
                Padding = new Thickness(0, 24, 0, 10)
            };

            var headerLabelFirst = new CustomLabel("Header1_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            result.Children.Add(headerLabelFirst);
            if (string.IsNullOrEmpty(headerLabelFirst.Text))
            {
                headerLabelFirst.Text = "Curated specially for you";
            }
            else
            {
                var translatedText = headerLabelFirst.Text;
                headerLabelFirst.Text = translatedText;
            }
            var headerLabelSecond = new CustomLabel("Header2_Text", pageId)
            {
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            result.Children.Add(headerLabelSecond);
            if (string.IsNullOrEmpty(headerLabelSecond.Text))
            {
                headerLabelSecond.Text = "Latest News";
                return result;
            }
            else
            {
                var translatedText = headerLabelSecond.Text;
                headerLabelSecond.Text = translatedText;
            }

            return result;
        }

        public override INewsListingView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Uses the NewsListing key with the base page's LoadData. The loader asks the view model
        /// for news of the selected menu, and the result goes to FinishLoadData.
        /// </summary>
        protected void LoadData(bool forceLoad = false)
        {
            const string key = "NewsListing";
            LoadData(key, async () =>
            {
                return await this.viewModel.GetNewsListing(App.Instance.SelectedMenuId);
            }, (data) =>
            {
                this.viewModel.FinishLoadData(data);
            }, forceLoad);
        }

        /// <summary>
        /// The update runs on the main thread. Items are shown only for a non-empty result, and the
        /// header is attached only when the themed HeaderListView layout is visible. The overlay is
        /// hidden in every case.
        /// </summary>
        void INewsListingView.LoadDataFinished(IList<CarouselImage> result)
        {
            this.newsListView.IsVisible = true;
            if (this.newsListView == null)
            {
                return;
            }
			Device.BeginInvokeOnMainThread(() => {
				if (result != null && result.Count > 0)
				{
					this.newsListView.ItemsSource = result;
                    CustomStackLayout headerListView = new CustomStackLayout("HeaderListView", pageId);
					if (headerListView.IsVisible)
					{
                        this.newsListView.Header = CreateHeader();
                    }
				}
				this.viewModel.HideLoadingScreen();
			});
        }


        /// <summary>
        /// Hides the list rather than clearing it, so an empty result leaves no rows visible.
        /// </summary>
        void INewsListingView.DisplayEmpty()
        {
            this.newsListView.IsVisible = false;
            this.viewModel.HideLoadingScreen();
        }
        /// <summary>
        /// The view model calls this with false after each load to stop the pull-to-refresh
        /// spinner.
        /// </summary>
        public void ShowPullToRefresh(bool isShow)
        {
            this.newsListView.IsRefreshing = isShow;
        }
    }
}
