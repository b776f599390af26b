/*
 * Shows one news item from a CarouselImage. BuildContentContainer first creates a scrolling
 * content stack and a grey bottom bar. setupLayout then fills them by appending, in order, an
 * image, a block with date, title and short description, a long description, and an action button.
 * Each label is removed again when its configured visibility is off or its text is empty. The
 * button's text and colour depend on login state and the item's member-only flag. A tap checks
 * network and access before passing the item to NewsActionsHandler. setupLayout must run after
 * BuildContentContainer, since it uses layout and layoutBottom.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

using Wallet.Views.Custom;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Helpers;



using FFImageLoading.Forms;
using Xamarin.Essentials;

namespace Wallet.Views
{
    /// <summary>
    /// News detail page.
    /// </summary>
    public class NewsDetailPage : HeaderBasePage<INewsDetailView, NewsDetailViewModel>, INewsDetailView
    {
        protected override string pageId { get { return "NewsDetailPage"; } }
        /// <summary>
        /// Side margin of the content stack. createImage subtracts it twice from the screen width
        /// so that the image height follows the inset width.
        /// </summary>
        int marginVal = 20;
        StackLayout layout;
        CustomStackLayout layoutBottom;

        CustomLabel expireLb;

        /// <summary>
        /// Set by setupLayout, then read by every create method and by the button handler.
        /// </summary>
        CarouselImage data;
        bool isBtnAction;

        public NewsDetailPage() : base(false)
        {
            
        }

        protected override bool ShouldShowMenuButton() 
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


  
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            // Clears the app-wide voucher reload flag every time this page builds its content.
            App.Instance.IsReloadVoucher = false;

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);


            layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(marginVal, 0, marginVal, 0),
                Padding = new Thickness(0, 20, 0, 40),
                Spacing = 15
            };

            // Only the content stack scrolls. layoutBottom is added after the scroll view as a
            // sibling, so it stays below the scrolling area.
            ScrollView scrollView = new ScrollView() { VerticalOptions = LayoutOptions.FillAndExpand };

            scrollView.Content = layout;
            contentContainer.Children.Add(scrollView);




            // Holds only the action button. createButton removes the whole bar when the item has
            // no action.
            layoutBottom = new CustomStackLayout()
            {
                BackgroundColor = Color.FromHex("#f7f7f7"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(10, 10),
            };

            contentContainer.Children.Add(layoutBottom);
        }

        /// <summary>
        /// Sections appear in the order of these calls because each one appends to layout. data
        /// must be assigned before them, and a null item throws at the tracking call.
        /// </summary>
        public void setupLayout(CarouselImage item)
        {
           
            TrackingManager.GetInstance().Access_NewsDetails(item.Header);

            data = item;
            createImage();
            createLayoutIssuer();
            createLayoutDescription();
            createButton();

           
        }

        /// <summary>
        /// The aspect ratio comes from the configured label text, parsed with the invariant
        /// culture. Empty or unparsable text keeps 1.5. For example, with width 375 and margin 20,
        /// (375 - 40) / 1.5 = 223.33, which truncates to 223.
        /// </summary>
        void createImage()
        {
            double fullWidth = App.Instance.MainPageWidth;
            double fullHeight = App.Instance.MainPageHeight;

            CustomLabel imgRatioLb = new CustomLabel("ImageDisplayWithRatioAspect", pageId);
            float ratioValue = 1.5f;
            if (!string.IsNullOrEmpty(imgRatioLb.Text))
            {
                try
                {
                    ratioValue = float.Parse(imgRatioLb.Text, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception) { }
            }
            int imgHeight = (int)(((int)fullWidth - 2 * marginVal) / ratioValue);
            // This layout is never added to the page. Its IsVisible flag only decides whether the
            // image is shown.
            CustomStackLayout imageLayout = new CustomStackLayout("ImageView", pageId);
            if (imageLayout.IsVisible)
            {
                var cachedImg = new CachedImage { WidthRequest = layout.Width, HeightRequest = imgHeight, Aspect = Aspect.Fill, Source = data.ImageUrl };



                layout.Children.Add(cachedImg);
            }
        }

        /// <summary>
        /// Date, title and short description share one stack with zero spacing, so only their
        /// margins set the gaps between them. A label is added and then removed when it is hidden
        /// or empty.
        /// </summary>
        void createLayoutIssuer()
        {
            StackLayout topLayout = new StackLayout() { Spacing = 0 };
            layout.Children.Add(topLayout);

            // A null data.DateTime leaves the label empty, so it is removed below.
            expireLb = new CustomLabel("DateTime_Text", pageId)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.0f),
                FontSize = 11,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8,
                Text = data.DateTime?.ToUpper(),

            };
            topLayout.Children.Add(expireLb);

            if (!expireLb.IsVisible || string.IsNullOrEmpty(expireLb.Text))
            {
                topLayout.Children.Remove(expireLb);
            }





            CustomLabel merchantNameLb = new CustomLabel("Name_Text", pageId)
            {
                Text = data.Header,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5f),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                Margin = new Thickness(0, 8, 0, 0),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            topLayout.Children.Add(merchantNameLb);
            if (!merchantNameLb.IsVisible || string.IsNullOrEmpty(merchantNameLb.Text))
            {
                topLayout.Children.Remove(merchantNameLb);
            }


            //short desc
            if (!string.IsNullOrEmpty(data?.ShortDesc))
            {
                // The short description label is only created when the text is non-empty. The
                // check after adding it covers the configured visibility.
                var shortDescLb = new CustomLabel("ShortDesc_Text", pageId)
                {
                    Text = data.ShortDesc,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                    FontSize = 17,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    Opacity = 0.8,
                    Margin = new Thickness(0, 12, 0, 1),
                };

                shortDescLb.FixLineHeightiOS_UI();

                topLayout.Children.Add(shortDescLb);
                if (!shortDescLb.IsVisible || string.IsNullOrEmpty(shortDescLb.Text))
                {
                    topLayout.Children.Remove(shortDescLb);
                }
            }
            //end short desc
        }

        /// <summary>
        /// Returns before creating a container when there is no description. Otherwise an empty
        /// stack would still add the 15-unit spacing of layout.
        /// </summary>
        void createLayoutDescription()
        {
            
            string text = data.Description;
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
           
            StackLayout topLayout = new StackLayout() { Spacing = 0 };
            layout.Children.Add(topLayout);

            var shortDescLb = new CustomLabel("LongDesc_Text", pageId)
            {
                Text = text,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 17,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8
            };

            shortDescLb.FixLineHeightiOS_UI();

            topLayout.Children.Add(shortDescLb);
            if (!shortDescLb.IsVisible || string.IsNullOrEmpty(shortDescLb.Text))
            {
                topLayout.Children.Remove(shortDescLb);
            }
        }

        /// <summary>
        /// With no action, the bottom bar is removed and no button is made. Otherwise the text is
        /// chosen from the first non-empty of ActionLabel, the button's configured text, and "VIEW
        /// REWARDS", always upper-cased. A logged-out user on a member-only item gets a grey button
        /// and ActionAccessDeniedLabel first. For example, logged out, member-only, an empty denial
        /// label and ActionLabel "Join" give a grey "JOIN".
        /// </summary>
        void createButton()
        {
            if (string.IsNullOrEmpty(data.Action))
            {
                contentContainer.Children.Remove(layoutBottom);
                return;
            }

            var btnVR = new CustomButton("ViewRewardBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.25),
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"))
            };
            // The click runs through TapManager's AllowOneLongDuration instead of calling
            // ButtonClickedAsync directly.
            btnVR.Released += (s, e) =>
            {
                TapManager.GetInstance().AllowOneLongDuration(() => ButtonClickedAsync(s, e));
            };

            if (App.Instance.IsLoginSuccess)
            {
                string buttonLabelText = data.ActionLabel;
                if (string.IsNullOrEmpty(buttonLabelText))
                {
                    buttonLabelText = btnVR.Text;
                    if (string.IsNullOrEmpty(buttonLabelText))
                    {
                        btnVR.Text = "View Rewards".ToUpper();
                    }
                    else
                    {
                        btnVR.Text = buttonLabelText.ToUpper();
                    }
                }
                else
                {
                    btnVR.Text = buttonLabelText.ToUpper();
                }
            }
            else
            {
                // Only logged-out users reach this member-only branch. Logged-in users always take
                // the plain ActionLabel chain above.
                if (data.IsActionMemberAccessed)
                {
                    btnVR.BackgroundColor = Color.Gray;
                    string buttonLabelText = data.ActionAccessDeniedLabel;
                    if (string.IsNullOrEmpty(buttonLabelText))
                    {
                        string buttonLabelText1 = data.ActionLabel;
                        if (string.IsNullOrEmpty(buttonLabelText1))
                        {
                            buttonLabelText1 = btnVR.Text;
                            if (string.IsNullOrEmpty(buttonLabelText1))
                            {
                                btnVR.Text = "View Rewards".ToUpper();
                            }
                            else
                            {
                                btnVR.Text = buttonLabelText1.ToUpper();
                            }
                        }
                        else
                        {
                            btnVR.Text = buttonLabelText1.ToUpper();
                        }
                    }
                    else
                    {
                        btnVR.Text = buttonLabelText.ToUpper();
                    }
                }
                else
                {
                    string buttonLabelText = data.ActionLabel;
                    if (string.IsNullOrEmpty(buttonLabelText))
                    {
                        buttonLabelText = btnVR.Text;
                        if (string.IsNullOrEmpty(buttonLabelText))
                        {
                            btnVR.Text = "View Rewards".ToUpper();
                        }
                        else
                        {
                            btnVR.Text = buttonLabelText.ToUpper();
                        }
                    }
                    else
                    {
                        btnVR.Text = buttonLabelText.ToUpper();
                    }
                }
            }

            layoutBottom.Children.Add(btnVR);
        }

        public override INewsDetailView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// The loading screen is shown before the ActionID check, so the empty-code exit hides it
        /// again. Exceptions from the lookup or navigation are caught, so the final lines that hide
        /// the loading screen still run.
        /// </summary>
        async Task VouchersActionAsync(CarouselImage cImage)
        {
            ShowLoadingScreen(true);

            string voucherCode = cImage.ActionID;
            if (string.IsNullOrEmpty(voucherCode))
            {
                ShowLoadingScreen(false);
                return;
            }

            try
            {
                MemberVoucher memberVoucher = await WalletService.GetMemberVoucherFromVoucherCode(voucherCode);

                if (memberVoucher != null)
                {
                    VoucherDetailPageV2 page = new VoucherDetailPageV2();
                    // The detail page is set up with the voucher before it is opened.
                    await page.setupLayoutAsync(memberVoucher);
                    await OpenPageAsync(page);
                }
                else
                {
                    ShowPopupMessage_V2("Please check the voucher number again!");
                }
            }
            catch (Exception)
            {

            }

            isBtnAction = false;
            ShowLoadingScreen(false);
        }

        /// <summary>
        /// No network shows the network error and stops. A logged-out user on a member-only item
        /// gets no action, matching the grey denial label. Every other case hands the whole item to
        /// NewsActionsHandler.
        /// </summary>
        void ButtonClickedAsync(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Models.Network.Base.Errors.NetworkIssue());
                return;
            }

            if (!App.Instance.IsLoginSuccess && data.IsActionMemberAccessed)
            {
                return;
            }

            ActionsHandler.NewsActionsHandler.getInstance().OnProcess(data);
        }

      
    }
    
}
