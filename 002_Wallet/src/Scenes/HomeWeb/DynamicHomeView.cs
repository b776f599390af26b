/*
 * Builds the home screen as a vertical stack of sections, one per PreLoadResourcesInfo entry,
 * choosing a builder from the entry's SectionType. Each builder appends a title row and then its
 * content (a slideshow, a cover-flow carousel or stacked images) straight onto this view. Image
 * taps go through TapManager to HandleCarouselImageTappedAsync, which checks connectivity, reports
 * a tracking code and passes the image to HomeWebActionsHandler. Taps on a section's link label go
 * to HandleAllEventsTapped, which picks a top-menu, quick-menu, external-browser or in-app web
 * page route. The three constructor callbacks are the only way results leave this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using PanCardView;
using PanCardView.Controls;
using Styles = PanCardView.Controls.Styles;
using Wallet.ActionsHandler;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Scenes.HomeWeb
{
    /// <summary>
    /// Vertical stack with zero spacing that is itself the container for every generated section;
    /// the width given to the constructor drives all computed sizes.
    /// </summary>
    public class DynamicHomeView : StackLayout
    {
        /// <summary>
        /// Full width of every section; image and carousel heights are scaled from it to keep each
        /// section's aspect ratio.
        /// </summary>
        double viewWidth;
        /// <summary>
        /// Set to this in the constructor, so every Children.Add on it appends directly to this
        /// view.
        /// </summary>
        StackLayout scrollContentLayout;
        private bool isTapped = false;
        /// <summary>
        /// Passed with each style key to CustomLabel and CustomStackLayout.
        /// </summary>
        string pageId = "HomeWebContentPage";


        private double marginVal = 0;

        /// <summary>
        /// Any of these callbacks may be null; each call site invokes them with ?. so a null
        /// callback is skipped.
        /// </summary>
        Action<InteractionCode> onTrackingAction;
        Action<Error> onDisplayError;
        Action<PreLoadResourcesInfo> onTopMenuFocus;

        /// <summary>
        /// The top-menu callback is optional and is used only when a tapped section link has
        /// SectionLinkTopMenu set.
        /// </summary>
        public DynamicHomeView(double _viewWidth, Action<InteractionCode> _onTrackingAction, Action<Error> _onDisplayError, Action<PreLoadResourcesInfo> _onTopMenuFocus = null)
        {
            viewWidth = _viewWidth;
            onTrackingAction = _onTrackingAction;
            onDisplayError = _onDisplayError;
            onTopMenuFocus = _onTopMenuFocus;
            Orientation = StackOrientation.Vertical;
            scrollContentLayout = this;
            Spacing = 0;
        }

        /// <summary>
        /// Sections are appended rather than replaced, because nothing here clears Children, so
        /// calling this twice adds every section again. Each entry is built inside its own one-shot
        /// 30 ms timer, so the work happens after this method returns.
        /// </summary>
        public void UpdateCarouselView(IList<PreLoadResourcesInfo> listItem)
        {
            for (int i = 0; i < listItem.Count; i++)
            {
                // A fresh local is declared on each iteration, so each timer closure keeps its own
                // entry rather than the last one.
                var item = listItem[i];

                Device.StartTimer(TimeSpan.FromMilliseconds(30), () =>
                {
                    // ToLower makes the match case-insensitive, so "Card" and "CARD" both pick the
                    // cover carousel. An unrecognized type adds nothing, and a null SectionType
                    // throws inside the timer callback.
                    if (item.SectionType.ToLower().Equals("card"))
                    {
                        AddCoverCarousel(item);
                    }
                    else if (item.SectionType.ToLower().Equals("full"))
                    {
                        AddCarousel(item);
                    }
                    else if (item.SectionType.ToLower().Equals("card-square"))
                    {
                        AddCoverCarouselWith2Column(item);
                    }
                    else if (item.SectionType.ToLower().Equals("full-vertical"))
                    {
                        AddCarouselWithFullVertical(item);
                    }

                    // Returning false stops the timer after this single run.
                    return false;
                });
            }
        }

        /// <summary>
        /// Full-width slideshow: one AbsoluteLayout per image, holding the image and an optional
        /// header overlay, fed to a PanCardView.CarouselView. A title row is placed above it, and
        /// page indicators are added only when there are several images.
        /// </summary>
        void AddCarousel(PreLoadResourcesInfo item)
        {
            if (item.GetListImages().Count == 0) return;
            
            // Interval is in seconds and is converted to milliseconds for SlideShowDuration, so 5
            // becomes 5000.
            int interVal = item.Interval * 1000;

            var sectionWidth = item.SectionWidth;
            var sectionHeight = item.SectionHeight;
            var sectionName = item.SectionName;
            var sectionLinkName = item.SectionLinkName;
            var sectionLinkUrl = item.SectionLinkUrl;

            // A zero width or height ends the method before anything is added; the zero-width
            // check also keeps the height formula below from dividing by zero.
            if (sectionWidth == 0 || sectionHeight == 0) return;

            IList<CachedImage> listCachedImage = new List<CachedImage>();
            var listImages = item.GetListImages();

            IList<AbsoluteLayout> listAbs = new List<AbsoluteLayout>();
            for (int i = 0; i < listImages.Count; i++)
            {
                var carouselImage = listImages[i];

                var tabMenuHeight = viewWidth;
                // Keeps the section's aspect ratio at full view width. For example, sectionWidth
                // 750, sectionHeight 400 and viewWidth 375 give 400 * 375 / 750 = 200.
                var heightReq = sectionHeight * viewWidth / sectionWidth;

                CachedImage cachedImage = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    WidthRequest = tabMenuHeight,
                    HeightRequest = heightReq,
                };

                cachedImage.Error += (s, e) =>
                {
                };

                var gesture = new TapGestureRecognizer();
                // The tapped image's ClassId holds its index, which is parsed back to look up the
                // CarouselImage in a fresh call to item.GetListImages(). Any parse or index
                // exception is swallowed, so a bad index does nothing.
                gesture.Tapped += async (s, e) =>
                {
                    TapManager.GetInstance().AllowOneLongDuration(() =>
                    {
                        try
                        {
                            if (s is CachedImage image)
                            {
                                HandleCarouselImageTappedAsync(item.GetListImages()[int.Parse(image.ClassId)]);
                            }
                        }
                        catch (Exception) { }
                    });
                };
                cachedImage.GestureRecognizers.Add(gesture);
                // Index as a string; for example, the third image gets "2", which the tap handler
                // parses back.
                cachedImage.ClassId = i + "";

                // The image is created without a source, and the URL is assigned in a one-shot 20
                // ms timer.
                Device.StartTimer(TimeSpan.FromMilliseconds(20), () =>
                {
                    cachedImage.Source = carouselImage.ImageUrl;
                    return false;
                });


                AbsoluteLayout imageAbs = new AbsoluteLayout
                {
                    WidthRequest = tabMenuHeight,
                    HeightRequest = heightReq,
                    BackgroundColor = Color.White
                };

                imageAbs.Children.Add(cachedImage);

                // Opacity arrives as a percentage and becomes an alpha value below, so 60 gives
                // 0.6. The hex color's RGB channels are reused with that alpha.
                int overlayOpacity = item.SectionOverlayHeaderBGOpacity;
                Color overlayColor = Color.FromHex(item.SectionOverlayHeaderBGColor);

                double overlayOpacityVal = overlayOpacity / 100.0;

                StackLayout headerLayoutOverlay = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = new Color(overlayColor.R, overlayColor.G, overlayColor.B, overlayOpacityVal),
                    Padding = new Thickness(5, 5),
                    IsVisible = item.SectionShowHeaderOverlayImage
                };

                // The overlay sits at the top-left, stretched to the full width proportionally,
                // with its height sized to the header text.
                imageAbs.Children.Add(headerLayoutOverlay, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

                CustomLabel headerLabel = new CustomLabel("HeaderOverlay_Style1", pageId) { Text = carouselImage.Header };
                headerLayoutOverlay.Children.Add(headerLabel);

                listAbs.Add(imageAbs);


                // Even when SectionShowHeaderOverlayImage is true, the overlay is hidden for an
                // image with a null or empty header.
                if (string.IsNullOrEmpty(carouselImage.Header))
                {
                    headerLayoutOverlay.IsVisible = false;
                }


                listCachedImage.Add(cachedImage);
            }

            // The carousel height uses the same aspect-ratio formula as each page, so the pages
            // fill it exactly.
            var carousel = new PanCardView.CarouselView()
            {
                SlideShowDuration = interVal,
                HeightRequest = (sectionHeight * viewWidth / sectionWidth),
                ItemsSource = listAbs,
                IsClippedToBounds = true,
            };

            // Indicators appear only with more than one image; with a single image, panning is
            // switched off instead.
            if (item.GetListImages().Count > 1)
            {
                // The indicator color is read as a hex string from this label's Text. It falls
                // back to "#a9a9a9" when the text is null or when reading it throws.
                CustomLabel viewMoreText = new CustomLabel("IndicatorColor", pageId, null, null);
                string cmdHex = "#a9a9a9";
                try
                {
                    if (viewMoreText?.Text != null)
                    {
                        cmdHex = viewMoreText.Text;
                    }
                }
                catch (Exception)
                {
                    cmdHex = "#a9a9a9";
                }

                var controls = carousel.Children;

                // The selected dot gets both the fill and the border color; the unselected dot
                // gets only the border color on top of the library default.
                var selectedStyle = new Style(typeof(Frame)) { BasedOn = Styles.DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle };
                selectedStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex(cmdHex) });
                selectedStyle.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex(cmdHex) });

                var unselectedStyle = new Style(typeof(Frame)) { BasedOn = Styles.DefaultIndicatorItemStyles.DefaultUnselectedIndicatorItemStyle };
                unselectedStyle.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex(cmdHex) });

                IndicatorsControl control = new IndicatorsControl(new Thickness(10, 20, 10, 10), false)
                {
                    SelectedIndicatorStyle = selectedStyle,
                    UnselectedIndicatorStyle = unselectedStyle
                };
                // The indicator control is added as a child of the carousel itself, so it is drawn
                // over the pages.
                controls.Add(control);
            }
            else
            {
                carousel.IsPanInteractionEnabled = false;
            }


            // The title row is added even when it has no title and no link; the vertical margin is
            // applied only when a title exists.
            var titleLayout = new CustomStackLayout("LayoutAllEvent", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            scrollContentLayout.Children.Add(titleLayout);

            // A null, empty or whitespace-only section name adds no title label.
            if (!string.IsNullOrEmpty(sectionName?.Trim()))
            {
                titleLayout.Margin = new Thickness(0, 10, 0, 10);

                var titleLabel = new CustomLabel("TitleCarousel", pageId)
                {
                    Text = sectionName,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                titleLayout.Children.Add(titleLabel);
            }

            // The link label appears only when both its text and its URL are non-empty.
            if (!string.IsNullOrEmpty(sectionLinkName) && !string.IsNullOrEmpty(sectionLinkUrl))
            {
                var countTab = new CustomLabel("EventCarousel", pageId)
                {
                    Text = sectionLinkName,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 4),
                };
                titleLayout.Children.Add(countTab);

                var gesture = new TapGestureRecognizer();
                // The tap runs HandleAllEventsTapped through TapManager's AllowOneAsync and awaits
                // it.
                gesture.Tapped += async (s, e) => await TapManager.GetInstance().AllowOneAsync(() => HandleAllEventsTapped(item));
                countTab.GestureRecognizers.Add(gesture);
            }

            // The carousel goes in after the title row, so the title sits above it.
            scrollContentLayout.Children.Add(carousel);
        }

        /// <summary>
        /// Shows every image of the section at once, stacked vertically at full width, instead of
        /// in a carousel. Each image keeps the same header overlay and tap handling used by the
        /// slideshow.
        /// </summary>
        void AddCarouselWithFullVertical(PreLoadResourcesInfo item)
        {
            if (item.GetListImages().Count == 0) return;

            int interVal = item.Interval;

            var sectionWidth = item.SectionWidth;
            var sectionHeight = item.SectionHeight;
            var sectionName = item.SectionName;
            var sectionLinkName = item.SectionLinkName;
            var sectionLinkUrl = item.SectionLinkUrl;

            var listImages = item.GetListImages();

            IList<AbsoluteLayout> listAbs = new List<AbsoluteLayout>();
            for (int i = 0; i < listImages.Count; i++)
            {
                var carouselImage = listImages[i];

                var tabMenuHeight = viewWidth;
                // Same aspect-ratio height as the slideshow; each image row gets this height.
                var heightReq = sectionHeight * viewWidth / sectionWidth;

                // Unlike the slideshow, the image source is set immediately rather than through a
                // timer.
                CachedImage cachedImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill,
                    Source = carouselImage.ImageUrl
                };

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += async (s, e) =>
                {
                    TapManager.GetInstance().AllowOneLongDuration(() =>
                    {
                        try
                        {
                            if (s is CachedImage image)
                            {
                                HandleCarouselImageTappedAsync(item.GetListImages()[int.Parse(image.ClassId)]);
                            }
                        }
                        catch (Exception) { }
                    });
                };
                cachedImage.GestureRecognizers.Add(gesture);
                cachedImage.ClassId = i + "";


                AbsoluteLayout imageAbs = new AbsoluteLayout();
                imageAbs.WidthRequest = tabMenuHeight;
                imageAbs.HeightRequest = heightReq;
                // The image is centered with a proportional position, and its absolute size equals
                // the container's requested size.
                imageAbs.Children.Add(cachedImage, new Rectangle(0.5, 0.5, tabMenuHeight, heightReq), AbsoluteLayoutFlags.PositionProportional);

                int overlayOpacity = item.SectionOverlayHeaderBGOpacity;
                Color overlayColor = Color.FromHex(item.SectionOverlayHeaderBGColor);

                double overlayOpacityVal = overlayOpacity / 100.0;

                StackLayout overlayImageLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = new Color(overlayColor.R, overlayColor.G, overlayColor.B, overlayOpacityVal),
                    Padding = new Thickness(5, 5),
                    IsVisible = item.SectionShowHeaderOverlayImage
                };

                imageAbs.Children.Add(overlayImageLayout, new Rectangle(0, 0, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

                CustomLabel headerLabel = new CustomLabel("HeaderOverlay_Style1", pageId) { Text = carouselImage.Header };
                overlayImageLayout.Children.Add(headerLabel);

                listAbs.Add(imageAbs);

                // Hides the overlay when the header is null or empty, whatever
                // SectionShowHeaderOverlayImage says.
                if (string.IsNullOrEmpty(carouselImage.Header))
                {
                    overlayImageLayout.IsVisible = false;
                }              
            }

            var titleLayout = new CustomStackLayout("LayoutAllEvent", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            scrollContentLayout.Children.Add(titleLayout);

            if (!string.IsNullOrEmpty(sectionName?.Trim()))
            {
                titleLayout.Margin = new Thickness(0, 10, 0, 10);

                var titleLabel = new CustomLabel("TitleCarousel", pageId)
                {
                    Text = sectionName,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                titleLayout.Children.Add(titleLabel);
            }

            if (!string.IsNullOrEmpty(sectionLinkName) && !string.IsNullOrEmpty(sectionLinkUrl))
            {
                var countTab = new CustomLabel("EventCarousel", pageId)
                {
                    Text = sectionLinkName,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 4),
                };
                titleLayout.Children.Add(countTab);

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += async (s, e) => await TapManager.GetInstance().AllowOneAsync(() => HandleAllEventsTapped(item));
                countTab.GestureRecognizers.Add(gesture);
            }

            // Images are appended one by one after the title row, each as its own child of this
            // view.
            for (int i = 0; i < listAbs.Count; i++)
            {
                scrollContentLayout.Children.Add(listAbs[i]);
            }
        }

        /// <summary>
        /// Two-card cover-flow carousel built from CardItemView2 templates. Its slideshow duration
        /// is 0, it starts at index 1, and each swipe triggers a delayed AddThirdView call.
        /// </summary>
        void AddCoverCarouselWith2Column(PreLoadResourcesInfo item)
        {
            if (item.GetListImages().Count == 0) return;

            int interVal = item.Interval;

            var sectionWidth = item.SectionWidth;
            var sectionHeight = item.SectionHeight;
            var sectionName = item.SectionName;
            var sectionLinkName = item.SectionLinkName;
            var sectionLinkUrl = item.SectionLinkUrl;

            int percentStr = 52;
            try
            {

                var val = new CustomLabel("CardViewShiftPercentage", pageId);
                int percentTem = int.Parse(val.Text);
            }
            catch (Exception) { }
            // percentStr is 52 at this point, so val1 is 0.52.
            float val1 = (percentStr / 100f);

            int positionShiftValue = (int)(viewWidth * val1);
            int paddingItem = 3;
            // With viewWidth 375: positionShiftValue = (int)(375 * 0.52) = 195, and width =
            // (int)(375 - (195 + 3 * 4)) / 2 = 168 / 2 = 84. The integer division drops any
            // remainder.
            int width = (int)(viewWidth - (positionShiftValue + paddingItem * 4)) / 2;
            // SectionCardHeight is truncated to an int. The carousel and each card use half of it,
            // so 300 gives 150.
            int height = (int)item.SectionCardHeight;

            int scaleX = (int)item.SectionWidth;
            int scaleY = (int)item.SectionHeight;

            CustomLabel lineHeightLabel = new CustomLabel("LineHeightLabel", pageId);
            // This line height is read from a label built with a style key and is handed to every
            // card.
            var lineHeightVal = lineHeightLabel.LineHeight;

            CoverFlowView carousel = new CoverFlowView
            {
                Is2Cards = true,
                SlideShowDuration = 0,
                HeightRequest = height / 2,
                ItemsSource = item.GetListImages(),
                ItemTemplate = new DataTemplate(() =>
                {
                    // A new card view is created for each template use. Its TouchImageCallBack
                    // sends the tapped image to the same handler used by the full-width sections.
                    return new CardItemView2(width, height / 2, positionShiftValue, paddingItem, scaleX, scaleY, lineHeightVal, item)
                    {
                        TouchImageCallBack = (data) => HandleCarouselImageTappedAsync(data)
                    };
                }),
                PositionShiftPercentage = val1,
                IsCyclical = true,
                IsAutoInteractionRunning = true,
                IsUserInteractionRunning = true,
                SelectedIndex = 1,
                Margin = new Thickness(0, 0, 0, 5),
            };

            carousel.ItemDisappearingCommand = new Command(() =>
            {
            });
            carousel.ItemBeforeAppearingCommand = new Command(() =>
            {
            });
            carousel.ItemAppearingCommand = new Command(() =>
            {
            });

            // After each swipe, AddThirdView is called once, 50 ms later, through a one-shot
            // timer.
            carousel.ItemSwipedCommand = new Command(() =>
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                {
                    carousel.AddThirdView();
                    return false;
                });
            });

            var titleLayout = new CustomStackLayout("LayoutAllEvent", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            scrollContentLayout.Children.Add(titleLayout);

            if (!string.IsNullOrEmpty(sectionName?.Trim()))
            {
                titleLayout.Margin = new Thickness(0, 10, 0, 10);

                var titleLabel = new CustomLabel("TitleCarousel", pageId)
                {
                    Text = sectionName,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                titleLayout.Children.Add(titleLabel);
            }

            if (!string.IsNullOrEmpty(sectionLinkName) && !string.IsNullOrEmpty(sectionLinkUrl))
            {
                var countTab = new CustomLabel("EventCarousel", pageId)
                {
                    Text = sectionLinkName,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 4),
                };
                titleLayout.Children.Add(countTab);

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += async (s, e) => await TapManager.GetInstance().AllowOneAsync(() => HandleAllEventsTapped(item));
                countTab.GestureRecognizers.Add(gesture);
            }

            // As in the other builders, the carousel goes in after its title row.
            scrollContentLayout.Children.Add(carousel);
        }

        /// <summary>
        /// Single-card cover-flow carousel built from CardItemView templates. Its slideshow timing
        /// comes from Interval, and the side shift comes from a style-provided percentage.
        /// </summary>
        void AddCoverCarousel(PreLoadResourcesInfo item)
        {
            if (item.GetListImages().Count == 0) return;

            int interVal = item.Interval;  // to mili seconds
            interVal *= 1000;
            var sectionWidth = item.SectionWidth;
            var sectionHeight = item.SectionHeight;
            var sectionName = item.SectionName;
            var sectionLinkName = item.SectionLinkName;
            var sectionLinkUrl = item.SectionLinkUrl;

            int percentStr = 10;

            // The shift percentage is parsed from a label's text; a null or non-numeric value
            // falls back to 10.
            try
            {
                var val = new CustomLabel("CardViewShiftPercentage", pageId);
                percentStr = int.Parse(val.Text);
            }
            catch (Exception)
            {
                percentStr = 10;
            }

            float val1 = (percentStr / 100f);

            int positionShiftValue = (int)(viewWidth * val1);
            int paddingItem = 3;
            // With viewWidth 375 and percentage 10: val1 = 0.1, positionShiftValue = (int)37.5 =
            // 37, and width = 375 - (37 + 3 * 2) = 332.
            int width = (int)viewWidth - (positionShiftValue + paddingItem * 2);
            int height = (int)item.SectionCardHeight;

            int scaleX = (int)item.SectionWidth;
            int scaleY = (int)item.SectionHeight;

            CustomLabel lineHeightLabel = new CustomLabel("LineHeightLabel", pageId);
            var lineHeightVal = lineHeightLabel.LineHeight;

            // Unlike the two-column variant, this carousel uses the full card height, the interval
            // in milliseconds and starting index 0.
            CoverFlowView carousel = new CoverFlowView
            {
                SlideShowDuration = interVal,
                HeightRequest = (height),
                ItemsSource = item.GetListImages(),
                ItemTemplate = new DataTemplate(() =>
                {
                    return new CardItemView(width, height, positionShiftValue, paddingItem, scaleX, scaleY, lineHeightVal, item)
                    {
                        TouchImageCallBack = (data) => HandleCarouselImageTappedAsync(data)
                    };
                }),
                PositionShiftPercentage = val1,
                IsCyclical = true,
                IsAutoInteractionRunning = true,
                IsUserInteractionRunning = true,
                SelectedIndex = 0,
                Margin = new Thickness(0, 0, 0, 5),
            };


            var titleLayout = new CustomStackLayout("LayoutAllEvent", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            scrollContentLayout.Children.Add(titleLayout);

            if (!string.IsNullOrEmpty(sectionName?.Trim()))
            {
                titleLayout.Margin = new Thickness(0, 10, 0, 10);

                var titleLabel = new CustomLabel("TitleCarousel", pageId)
                {
                    Text = sectionName,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                titleLayout.Children.Add(titleLabel);
            }

            if (!string.IsNullOrEmpty(sectionLinkName) && !string.IsNullOrEmpty(sectionLinkUrl))
            {
                var countTab = new CustomLabel("EventCarousel", pageId)
                {
                    Text = sectionLinkName,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(10, 4),
                };
                titleLayout.Children.Add(countTab);

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += async (s, e) => await TapManager.GetInstance().AllowOneAsync(() => HandleAllEventsTapped(item));
                countTab.GestureRecognizers.Add(gesture);
            }
         
            scrollContentLayout.Children.Add(carousel);
        }

        /// <summary>
        /// The logo is hidden before the page is pushed onto the main page's navigation stack;
        /// IsShowMenu is set only after the push completes.
        /// </summary>
        async Task loadWeb(string urlString)
        {
            var page = new WebViewPage(urlString, false);
            page.ShowLogo(false);
            await App.Instance.MainPage.Navigation.PushAsync(page);
            page.IsShowMenu = false;
        }

        /// <summary>
        /// Routes a section link tap. The order of checks is SectionLinkTopMenu first, then
        /// SectionLinkQuickMenu, then a plain URL. The tracking call is posted to the main thread
        /// and not awaited, so it can run after navigation starts.
        /// </summary>
        async Task HandleAllEventsTapped(PreLoadResourcesInfo info)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                onTrackingAction?.Invoke(InteractionCode.Access_FeaturedPage_Link);
            });

            // In the top-menu route, the URL opens in the in-app page when present, and
            // onTopMenuFocus is invoked either way.
            if (!String.IsNullOrEmpty(info.SectionLinkTopMenu))
            {
                var linkStr = info.SectionLinkUrl;
                if (!String.IsNullOrEmpty(linkStr))
                {
                    await loadWeb(linkStr);
                }
                onTopMenuFocus?.Invoke(info);
            }
            else if (!string.IsNullOrEmpty(info.SectionLinkQuickMenu))
            {
                // Picks the first tab bar item whose Id matches and whose MenuType is MENU_CUSTOM;
                // with no match, the tap does nothing. The match's CustomURL is overwritten, and
                // selection is raised through OnItemSelected with a null sender.
                Models.MenuItem menuItem = App.Instance.TabBarItems.FirstOrDefault(x => (x.Id.Equals(info.SectionLinkQuickMenu) && x.MenuType == MenuType.MENU_CUSTOM));
                if (menuItem != null)
                {
                    menuItem.CustomURL = info.SectionLinkUrl;
                    App.Instance.MainContentPage.OnItemSelected(null, new SelectedItemChangedEventArgs(menuItem));
                }
            }
            else
            {
                var linkStr = info.SectionLinkUrl;
                if (!String.IsNullOrEmpty(linkStr))
                {
                    // SectionLinkUrlOpenBrowser chooses the external browser; otherwise the URL
                    // opens in the in-app WebViewPage. An empty URL does nothing in this route.
                    if (info.SectionLinkUrlOpenBrowser)
                    {
                        await Browser.OpenAsync(linkStr, BrowserLaunchMode.External);
                    }
                    else
                    {
                        await loadWeb(linkStr);
                    }
                }
            }
        }

        /// <summary>
        /// Runs synchronously and returns void. When offline, it only reports a network error, with
        /// no tracking and no action. Otherwise the tracking code is posted to the main thread and
        /// the image goes to the HomeWebActionsHandler singleton.
        /// </summary>
        void HandleCarouselImageTappedAsync(CarouselImage cImage)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                onDisplayError?.Invoke(Errors.NetworkIssue());
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    onTrackingAction?.Invoke(InteractionCode.Access_FeaturedPage_Image);
                });

                HomeWebActionsHandler.getInstance().OnProcess(cImage);
            }
        }
    }
}
