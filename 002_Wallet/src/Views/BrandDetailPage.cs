/*
 * Builds a brand detail screen: a title bar with the brand name, then a scroll view holding a
 * header image, a row of icon buttons, a collapsible row of social icons and a description. The
 * constructor hands the brand code and name to the view model, and the first OnAppearing asks the
 * view model to load the details behind a loading screen. BindingUIData then copies the loaded
 * name, description and image URL into the controls. Icon taps either hand work to the view model,
 * which can call back ShowStoreLocationsAsync or ShowNewsAndPromotionsAsync to push a page, or
 * open the brand's links in the external browser.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Plugin.CrossPlatformTintedImage.Abstractions;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class BrandDetailPage : HeaderBasePage<IBrandDetailView, BrandDetailViewModel>, IBrandDetailView
    {
        /// <summary>
        /// Guards OnAppearing so data loads only on the first appearance and not again each time
        /// the page reappears, for example after a pushed page is popped.
        /// </summary>
        bool isFirstLoad = true;
        CustomLabel brandNameLabel;
        FFImageLoading.Forms.CachedImage BrandImage;
        const uint imageHeight = 270;
        const uint socialGroupHeight = 64;
        ScrollView scrollView;
        StackLayout scrollViewContent;
        Label descriptionLabel;
        CustomAbsoluteLayout topTitleView;
        bool isSocialExpanded = false;
        CustomStackLayout actionGroupLayout;
        BoxView horizontalLine;
        TintedImage imageArrow;
        CustomStackLayout socialLayout;

        public override IBrandDetailView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// The loading screen is hidden only after PopulateData finishes, so it stays up for the
        /// whole load.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (isFirstLoad)
            {
                isFirstLoad = false;
                ShowLoadingScreen(true, Message.LoadingBrandDetail);
                await viewModel.PopulateData();
                ShowLoadingScreen(false);
            }
        }

        protected override string pageId
        {
            get { return "BrandDetailPage"; }
        }

        /// <summary>
        /// Provide Brand Code and Brand Name for page initialization.
        /// </summary>
        public BrandDetailPage(string brandCode, string brandName) : base()
        {
            // Values go straight to the view model; the controls are filled later from it in
            // BindingUIData.
            viewModel.BrandCode = brandCode;
            viewModel.BrandName = brandName;
        }

        /// <summary>
        /// Write-only and goes straight to the label, so it needs brandNameLabel to exist already,
        /// which happens only once BuildContentContainer has run.
        /// </summary>
        public string BrandName
        {
            set
            {
                brandNameLabel.Text = value;
            }
        }

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        /// <summary>
        /// The call order matters: scrollViewContent must exist before the image, action and
        /// description builders add to it. The scroll view is attached last, so it sits below the
        /// title view. BuildActionView also runs before BuildDescriptionView, so the social row
        /// ends up between the action icons and the description.
        /// </summary>
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = this.pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            scrollViewContent = new StackLayout {
                Spacing = 0
            };

            BuildTopTitleView();
            BuildImageView();
            BuildActionView();
            BuildDescriptionView();
            BuildScrollView();
        }

        void BuildTopTitleView()
        {
            topTitleView = new CustomAbsoluteLayout("SubHeaderLayout", pageId);

            brandNameLabel = new CustomLabel("BrandNameLabel", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // X 0.5 is proportional, which centres the label horizontally; height 1 is
            // proportional, so it fills the bar's full height; width sizes to the text.
            topTitleView.Children.Add(brandNameLabel,
                new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, 1),
                AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);

            contentContainer.Children.Add(topTitleView);
        }

        void BuildImageView()
        {
            BrandImage = new FFImageLoading.Forms.CachedImage()
            {
                Aspect = Aspect.AspectFill
            };

            // Both the image and the loading indicator get the same rectangle: full container
            // width (proportional 1) and a fixed 270 height. The indicator is added second, so it
            // draws on top of the image.
            CustomAbsoluteLayout imageContainer = new CustomAbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = imageHeight,
            };

            //Add image
            imageContainer.Children.Add(BrandImage,
                                          new Rectangle(0, 0, 1, imageHeight),
                                          AbsoluteLayoutFlags.WidthProportional);

            //Add Indicator
            imageContainer.Children.Add(new CustomImageIndicator(BrandImage),
                                          new Rectangle(0, 0, 1, imageHeight),
                                          AbsoluteLayoutFlags.WidthProportional);
            scrollViewContent.Children.Add(imageContainer);

        }

        void BuildScrollView()
        {
            scrollView = new ScrollView();
            scrollView.Content = scrollViewContent;
            contentContainer.Children.Add(scrollView);
        }

        void BuildActionView()
        {
            actionGroupLayout = new CustomStackLayout("ActionGroupLayout", pageId)
            {
                Padding = new Thickness(15,15,15,0),
                IsClippedToBounds = true,
                Orientation = StackOrientation.Horizontal
            };

            //Tweak icon position
            if (App.ScreenWidth <= 375)
            {
                // On screens 375 units wide or narrower, the side padding drops from 15 to 5. The
                // social row below uses the same rule.
                actionGroupLayout.Padding = new Thickness(5, 15, 5, 0);
            }
            scrollViewContent.Children.Add(actionGroupLayout);

            //Color Line
            horizontalLine = new CustomBoxView("BrandDetail_HorizontalLine", pageId)
            {
                HeightRequest = 1
            };
            scrollViewContent.Children.Add(horizontalLine);

            //News - Icon and label
            var newsIconLabel = new CustomLabel("BrandDetail_NewsImage_label", pageId);
            CreateImageButton("BrandDetail_NewsImage", actionGroupLayout,
                              new Command(async (obj) =>
                              {
                                    // With no BrandsURL configured, the view model loads this
                                    // brand's news; otherwise the configured URL opens in an
                                    // in-app WebViewPage instead.
                                    if (string.IsNullOrEmpty(App.Instance.appConfig.BrandsURL))
                                    {
                                      await viewModel.LoadNewsAndPromotionsAsync(viewModel.BrandCode);
                                    }else{
                                        await viewModel.OpenPageAsync(new WebViewPage(App.Instance.appConfig.BrandsURL, true));
                                    }
                              }), false);

            //Store - Icon and label
            CreateImageButton("BrandDetail_StoreImage", actionGroupLayout,
                              new Command(async (obj) => {
                                  await viewModel.LoadStoreLocationsAsync(viewModel.BrandCode, viewModel.BrandName);
                              }), false);

            //Lookbook - Icon and label
            CreateImageButton("BrandDetail_Lookbook", actionGroupLayout,  new Command(async (obj) =>
                              {
                                  // Goes through OpenWebViewAsync, so an empty or null lookbook
                                  // link does nothing.
                                  await this.OpenWebViewAsync(viewModel.BrandDetail.LookbookPage);
                              }), false);

            //Social - Icon and label
            CreateImageButton("BrandDetail_Social", actionGroupLayout,
                              new Command(obj => {
                                  // This is the only button built with isExpandable true, so it
                                  // alone gets the arrow that HandleSocialButtonAsync scales.
                                  this.HandleSocialButtonAsync();
                              }), true);

            // Runs after horizontalLine is created, because the social row takes its background
            // colour from that line.
            BuildSocialGroupLayout();

        }

        void BuildSocialGroupLayout()
        {
            // HeightRequest 0 keeps the row collapsed at start, and clipping hides the icons while
            // the height is zero or animating.
            socialLayout = new CustomStackLayout("SocialLayout", pageId)
            {
                HeightRequest = 0,
                BackgroundColor = horizontalLine.Color,
                Padding = new Thickness(15, 0, 15, 0),
                Orientation = StackOrientation.Horizontal,
                IsClippedToBounds = true
            };
            if(App.ScreenWidth <= 375)
            {
                socialLayout.Padding = new Thickness(5, 0, 5, 0);
            }


            CreateImageButton("BrandDetail_FbImage", socialLayout,
                              new Command(async (obj) =>
                              {
                                    await this.OpenWebViewAsync(viewModel.BrandDetail.FacebookPage);
                              }), false);

            CreateImageButton("BrandDetail_TwImage", socialLayout,
                              new Command(async (obj) =>
                              {
                                    await this.OpenWebViewAsync(viewModel.BrandDetail.TwitterPage);
                              }), false);

            CreateImageButton("BrandDetail_InstaImage", socialLayout,
                              new Command(async (obj) =>
                              {
                                    await this.OpenWebViewAsync(viewModel.BrandDetail.InstagramPage);
                              }), false);

            scrollViewContent.Children.Add(socialLayout);
        }


        /// <summary>
        /// Toggles the social row. The description is shifted by 64 (equal to socialGroupHeight)
        /// while the row animates its height between 0 and 64. For example, opening moves the label
        /// down 64 as the row grows to 64, and closing reverses both.
        /// </summary>
        void HandleSocialButtonAsync()
        {
			Device.BeginInvokeOnMainThread(async () =>
			{
				var rect = descriptionLabel.Bounds;
				rect.Y = isSocialExpanded ? rect.Y - 64 : rect.Y + 64;
				// Not awaited, so the 100 ms label move runs alongside the 150 ms row animation.
				descriptionLabel.LayoutTo(rect, 100, Easing.SpringOut);

				var rect2 = socialLayout.Bounds;
				rect2.Height = (uint)(isSocialExpanded ? 0 : socialGroupHeight);
				await socialLayout.LayoutTo(rect2, 150, Easing.CubicInOut);
				// Shows the arrow (scale 1) when opening and hides it (scale 0) when closing. The
				// null check covers a page built without an expandable button.
				imageArrow?.ScaleTo(isSocialExpanded ? 0 : 1, 250);

				// The flag flips only after the row animation has been awaited, so the arrow and
				// offsets above are based on the state before the tap.
				this.isSocialExpanded = !this.isSocialExpanded;
				// Makes the container lay out again after the bounds were changed directly by the
				// animations.
				contentContainer.ForceLayout();
			});
        }

        /// <summary>
        /// Only the image carries the tap recognizer, so tapping the caption label does nothing.
        /// Each button is 60 wide with CenterAndExpand, which spreads the buttons evenly across the
        /// row.
        /// </summary>
        void CreateImageButton(string imageId, CustomStackLayout containerView, Command command, bool isExpandable = false)
        {
            var image = new CustomImage(imageId, pageId)
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 35
            };
            image.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = command
            });


            var label = new CustomLabel(imageId + "_label", pageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

			var stackLayout = new CustomStackLayout(imageId + "_button", pageId)
			{
				Spacing = 0,
				Children = {
					image,
					label
				},
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.Transparent,
				WidthRequest = 60
			};

            if (isExpandable)
            {
                imageArrow = new TintedImage()
                {
					Aspect = Aspect.AspectFit,
					Source = "arrow_social",
                    TintColor = horizontalLine?.Color ?? Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center
                };
                // A zero-length scale to 0 hides the arrow at once while it keeps its place in the
                // layout.
                imageArrow.ScaleTo(0, 0);
                stackLayout.Children.Add(imageArrow);
            }

            containerView.Children.Add(stackLayout);
        }

        void BuildDescriptionView()
        {
            // The bottom margin equals socialGroupHeight, the same distance the label is shifted
            // when the social row opens.
            descriptionLabel = new CustomLabel("Label_BrandDesc", this.pageId)
            {
                Margin = new Thickness(12, 5, 12, socialGroupHeight),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollViewContent.Children.Add(descriptionLabel);
        }

        public async Task ShowStoreLocationsAsync(string brandCode,string brandName)
        {
            // A null, empty or whitespace code is ignored and no page is pushed.
            if (!string.IsNullOrWhiteSpace(brandCode))
            {
				var findUsPage = new FindUsPage(brandCode);
				await OpenPageAsync(findUsPage);
            }
        }

        public async Task ShowNewsAndPromotionsAsync(string brandCode)
        {
            if (!string.IsNullOrWhiteSpace(brandCode))
            {
                var newsPage = new NewsAndPromotionsPage();
                // The brand code is set before the push, so the news page can filter on it.
                newsPage.SetBrandCode(brandCode);
                await OpenPageAsync(newsPage);
            }
        }

        async Task OpenWebViewAsync(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // Opens the system browser outside the app via Xamarin.Essentials; null or empty
                // URLs are ignored silently.
                await Browser.OpenAsync(url, BrowserLaunchMode.External);
            }
        }

        void IBrandDetailView.BindingUIData()
        {
            brandNameLabel.Text = viewModel.BrandName;

            if (!string.IsNullOrEmpty(viewModel.BrandDetail.Description))
            {
                // The non-greedy pattern removes each tag-like span, so "<p>Hi <b>there</b></p>"
                // becomes "Hi there". Since "." does not match a newline, a tag split across lines
                // is left in place.
                descriptionLabel.Text = Regex.Replace(viewModel.BrandDetail.Description ?? "", "<.*?>", string.Empty);
            }


            if (!string.IsNullOrEmpty(viewModel.BrandDetail.ContentUrl))
            {
                // With no content URL, the image keeps whatever source it had before.
                BrandImage.Source = viewModel.BrandDetail.ContentUrl;
            }
        }
    }
}
