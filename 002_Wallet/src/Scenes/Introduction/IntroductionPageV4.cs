/*
 * Builds a swipeable onboarding screen from the app config's preloaded introduction list.
 * BuildMainContainer sets a theme-dependent background, creates one slide per list entry and adds
 * a footer holding GET STARTED, NEXT and SKIP controls. The footer controls start hidden. Each
 * time a carousel item appears, UpdateButton records the index and decides which of them to show.
 * Slide margins come from page-configured labels parsed as integers, falling back to 16. Each
 * slide image is resized once both its original size and its first layout size are known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Wallet.Utils;
using PanCardView;
using Wallet.Scenes.Login;
using FFImageLoading.Forms;
using Wallet.Models.Network.Responses;
using PanCardView.Controls;
using PanCardView.Controls.Styles;
using Wallet.Views.Custom;
using Wallet.Helpers;

namespace Wallet.Scenes.Introduction
{
    public class IntroductionPageV4 : BaseContentPage<IntroductionView, IntroductionViewModel>, IntroductionView
    {
        CustomButton btnGetStarted;
        CustomButton btnNext;
        CustomLabel lbSkip = null;
        /// <summary>
        /// Index of the slide last passed to UpdateButton; it stays -1 until the first item
        /// appears. SkipHandle_Clicked compares it with the last index.
        /// </summary>
        private int currentIndex = -1;
        public IntroductionPageV4() : base() { }

        PanCardView.CarouselView carousel;
        IList<PreLoadIntroductionInfo> listRes;
        /// <summary>
        /// The six margin fields are filled by AddCarousel before any slide is built, because
        /// CreateBodyLayout and resizeImage read them.
        /// </summary>
        int CarouselMarginLeft;
        int CarouselMarginRight;
        int CarouselMarginTop;
        int CarouselHeaderMarginTop;
        int CarouselDescMarginTop;
        int CarouselImageMarginTop;

        /// <summary>
        /// Key passed with each control ID when CustomLabel and CustomStackLayout are created for
        /// this page in getValue and UpdateButton.
        /// </summary>
        protected override string pageId { get { return "IntroductionPage"; } }

        public override IntroductionView GetMvvmView()
        {
            return this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public override void BuildMainContainer()
        {
            base.BuildMainContainer();
            
            // Every theme except "dalviLix" gets a white background.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                mainContainerLayout.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                mainContainerLayout.BackgroundColor = Color.FromHex("#FFFBF5");
            }
            // The carousel fills the upper 83.5% of the page and the footer the bottom 14%, both
            // placed with proportional AbsoluteLayout rectangles.
            AddCarousel();
            AddFooter();
        }

        #region Event handle

        public async Task LandingButtonHandle_Clicked(object sender, EventArgs e)
        {
            await App.Instance.ShowBoarding(false);
        }

        public async Task SkipHandle_Clicked(object sender, EventArgs e)
        {
            // SKIP on the last slide goes to the logged-out home page or the welcome page,
            // depending on AllowHidingBoardingPageOnFirstAppOpen; on any earlier slide it goes to
            // login.
            if (currentIndex == listRes.Count - 1)
            {
                if (App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen)
                {
                    await App.Instance.ShowHomeLoggedOutAsync();
                }
                else
                {
                    await App.Instance.ShowWelcomePageAsync();
                }
            }
            else
            {
                App.Instance.ShowLogin(false);
            }
        }

        public void NextButtonHandle_Clicked(object sender, EventArgs e)
        {
            // The carousel is not cyclical, and UpdateButton shows NEXT only when the current
            // slide is not the last one.
            carousel.SelectedIndex += 1;
        }

        #endregion

        private void AddFooter()
        {
            var layout = new StackLayout{Orientation = StackOrientation.Vertical, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};
            // Proportional rectangle: centred horizontally, anchored to the bottom edge, full
            // width, 14% of the page height.
            mainContainerLayout.Children.Add(layout, new Rectangle(0.5,1.0,1.0,0.14), AbsoluteLayoutFlags.All);
            btnGetStarted = new CustomButton("SignInButton", "LoginPage"){
                WidthRequest = 320,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                Text = "GET STARTED",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (kLetterSpacing: 1.1),
                IsVisible = false
            };
            btnGetStarted.Clicked += async (sender,e) => await LandingButtonHandle_Clicked(sender,e);
            layout.Children.Add(btnGetStarted);
            btnNext = new CustomButton("SignInButton", "LoginPage"){
                WidthRequest = 320,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                Text = "NEXT",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (kLetterSpacing: 1.1),
                IsVisible = false
            };
            btnNext.Clicked += NextButtonHandle_Clicked;
            layout.Children.Add(btnNext);

            lbSkip = new CustomLabel ("Login_RetreivePass","LoginPage")
            {
                Text = "SKIP",
                FontSize = 13,
                TextDecorations = TextDecorations.Underline,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(kLetterSpacing: 1.1),
                IsVisible = false,
                Margin = new Thickness(0,10),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
            };
            layout.Children.Add (lbSkip);
            var lbGestureRecognizers = new TapGestureRecognizer ();
            // The tap is routed through TapManager's AllowOneAsync wrapper instead of calling
            // SkipHandle_Clicked directly.
            lbGestureRecognizers.Tapped += async (sender, e) => await TapManager.GetInstance ().AllowOneAsync (async () => await SkipHandle_Clicked (sender, e));
            lbSkip.GestureRecognizers.Add (lbGestureRecognizers);

        }

        /// <summary>
        /// Scales the image to the carousel width minus the side margins, keeping its aspect ratio,
        /// then caps the height at the space left below it. Example: a 375-wide carousel with 16+16
        /// margins gives freeWidth 343. A 1000x800 image then wants height 274.4. With carousel
        /// height 600, image Y 150 and image margin 16, freeHeight is 434, so 274.4 is used.
        /// </summary>
        private void resizeImage(StackLayout layout, CachedImage imgBody, double imgWOri, double imgHOri)
        {
            double carouselWidth = carousel.Width;
            double carouselHeight = carousel.Height;
            double imgW = imgWOri;
            double imgH = imgHOri;
            // Vertical offset of the image inside its slide layout, which is taken up by the
            // header and description above it.
            double infoH = imgBody.Bounds.Y;
            double freeHeight = carouselHeight - infoH - CarouselImageMarginTop;
            double freeWidth = carouselWidth - (CarouselMarginLeft + CarouselMarginRight);

            double newImgHeight = freeWidth * imgH / imgW;
            imgBody.WidthRequest = freeWidth;
            if (freeHeight < newImgHeight)
            {
                // When the height is capped, the width stays at freeWidth and Aspect.AspectFit
                // fits the picture inside the smaller box.
                imgBody.HeightRequest = freeHeight;
            }
            else
            {
                imgBody.HeightRequest = newImgHeight;
            }
        }

        /// <summary>
        /// Creates a CustomLabel for controlID on this page and parses its Text as an int. Any
        /// exception, such as null text, a non-numeric value or overflow, returns defaultVal. For
        /// example, "24" gives 24 and "abc" gives 16 when the default is 16.
        /// </summary>
        private int getValue(string controlID, int defaultVal)
        {
            try
            {   
                CustomLabel layoutControl = new CustomLabel(controlID, pageId);
                return int.Parse(layoutControl.Text);
            }
            catch (Exception)
            {

            }
            return defaultVal;
        }
        private StackLayout CreateBodyLayout(PreLoadIntroductionInfo data)
        {
            StackLayout layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0,
                Margin = new Thickness(CarouselMarginLeft, CarouselMarginTop, CarouselMarginRight, 0)
            };

            // The header is upper-cased, and each label is added only when its text is non-empty.
            // The image is always added.
            var lblHeader = new CustomLabel(){
                Text = data.PageSectionHeader?.ToUpper (),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing (kLetterSpacing: 1.63),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                Margin = new Thickness (0, CarouselHeaderMarginTop, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center
            };
            if(!string.IsNullOrEmpty(lblHeader.Text))
                layout.Children.Add (lblHeader);

            var lblDesc = new CustomLabel ()
            {
                Text = data.PageSectionDescription,
                FontSize = 16.5,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Margin = new Thickness (0, CarouselDescMarginTop, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                Opacity = 0.8
            };
            if (!string.IsNullOrEmpty(lblDesc.Text))
                layout.Children.Add (lblDesc);

            var imgBody = new CachedImage ()
            {
                Source = data.ContentURL,
                Margin = new Thickness (0, CarouselImageMarginTop, 0, 0),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            layout.Children.Add (imgBody);
            // These three locals are captured per slide by both handlers below. The resize runs
            // only after both the image's original size and the slide's first layout size are
            // available.
            bool isFirst = true;
            double imgWOri = 0;
            double imgHOri = 0;
            // If the image loads after the first SizeChanged, this handler performs the resize. If
            // it loads before, isFirst is still true and SizeChanged does it instead. A zero width
            // or height skips resizing, which avoids dividing by zero in resizeImage.
            imgBody.Success += (sender, e) => {
                imgWOri = e.ImageInformation.OriginalWidth;
                imgHOri = e.ImageInformation.OriginalHeight;
                if (!isFirst && imgWOri != 0 && imgHOri != 0) {
                    resizeImage (layout, imgBody, imgWOri, imgHOri);
                }
            };
            // Only the first SizeChanged does anything. Later size changes, including those caused
            // by resizeImage itself, do not trigger another resize from here.
            imgBody.SizeChanged += (sender, e) =>
            {
                if (isFirst)
                {
                    isFirst = false;
                    if (imgWOri != 0 && imgHOri != 0)
                    {
                        resizeImage(layout, imgBody, imgWOri, imgHOri);
                    }
                }
            };
            return layout;
        }

        /// <summary>
        /// Called from the carousel's ItemAppearingCommand. It hides or blanks every footer control
        /// and then turns back on only what this slide allows. listRes[index] requires a valid
        /// index.
        /// </summary>
        private void UpdateButton(int index)
        {
            currentIndex = index;
            var item = listRes[index];

            // SKIP stays visible but has empty text and is disabled unless the item's
            // PageSectionSkipButton is true.
            lbSkip.IsVisible = true;
            lbSkip.IsEnabled = false;
            lbSkip.Text = "";
            btnGetStarted.IsVisible = false;
            btnNext.IsVisible = false;
            if (item.PageSectionSkipButton)
            {
                lbSkip.IsEnabled = true;
                var text = "SKIP";
                // On the last slide, the SKIP text can be replaced by the page-configured
                // LastSkipButtonLabel when that label has text.
                if (currentIndex == listRes.Count - 1)
                {
                    CustomLabel lblSkip = new CustomLabel("LastSkipButtonLabel", pageId);
                    if (!lblSkip.Text.IsNullOrEmpty())
                    {
                        text = lblSkip.Text;
                    }
                }
                lbSkip.Text = text;
            }

            // Example with 3 slides: index 2 shows GET STARTED. Indexes 0 and 1 show NEXT only if
            // the page-configured PageSection_SkipNextButton layout is visible.
            if(listRes.Count == index + 1)
            {
                btnGetStarted.IsVisible = true;
            }
            else
            {
                CustomStackLayout layoutNextButton = new CustomStackLayout("PageSection_SkipNextButton", pageId);
                if (layoutNextButton.IsVisible)
                {
                    btnNext.IsVisible = true;
                }
            }
        }

        private void AddCarousel()
        {
            // listRes is kept in a field because the click handlers and UpdateButton index into it
            // later.
            listRes = App.Instance.appConfig.ListPreLoadIntroductionInfos;
            IList<StackLayout> listControls = new List<StackLayout>();

            CarouselMarginLeft = getValue("CarouselMarginLeft", 16);
            CarouselMarginRight = getValue("CarouselMarginRight", 16);
            CarouselMarginTop = getValue("CarouselMarginTop", 16);
            CarouselHeaderMarginTop = getValue("CarouselHeaderMarginTop", 16);
            CarouselDescMarginTop = getValue("CarouselDescMarginTop", 16);
            CarouselImageMarginTop = getValue("CarouselImageMarginTop", 16);
            for (int i = 0; i < listRes.Count; i++)
            {
                StackLayout layout = CreateBodyLayout(listRes[i]);
                listControls.Add(layout);
            }

            carousel = new PanCardView.CarouselView()
            {
                ItemsSource = listControls,
                IsCyclical = false
            };
            // Reads SelectedIndex when an item appears. This is the only place UpdateButton is
            // called, so the footer updates only through this command.
            carousel.ItemAppearingCommand = new Command (() => {
                int index = carousel.SelectedIndex;
                UpdateButton(index);
            });

            // Page indicators are added only when there are at least two slides.
            if (listRes.Count > 1)
            {
                // Selected dots use the same themed button colour as the footer buttons;
                // unselected dots use light grey.
                string pinkColor = ThemeManager.ConvertBlackToGreenColor_Button("#000000");
                carousel.Children.Add (new IndicatorsControl(new Thickness(10, 0, 10, -10), false, 0)
                    {
                        SelectedIndicatorStyle = new Style(typeof(Frame))
                        {
                            BasedOn = DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle,
                            Setters = {
                                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex (pinkColor) },
                                new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex(pinkColor) }
                            }
                        },
                        UnselectedIndicatorStyle = new Style(typeof(Frame))
                        {
                            BasedOn = DefaultIndicatorItemStyles.DefaultUnselectedIndicatorItemStyle,
                            Setters = {
                                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex ("#e0e0e0") },
                                new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#e0e0e0") }
                            }
                        }
                    }
                );
            }
            mainContainerLayout.Children.Add(carousel, new Rectangle(0.5,0.0,1.0,0.835), AbsoluteLayoutFlags.All);
        }

        #region IntroductionView implementation

        /// <summary>
        /// Left empty: this page does not react to the view model's data-loaded or label-refresh
        /// callbacks.
        /// </summary>
        public void HandleDataLoaded()
        {
        }

        public void UpdateTopUILabels()
        {
        }

        #endregion

        #region IntroductionView implementation

        /// <summary>
        /// Explicit interface member, also left empty, so it can only be called through an
        /// IntroductionView reference.
        /// </summary>
        void IntroductionView.HandleCellGesture ()
        {
        }

        #endregion
    }
}
