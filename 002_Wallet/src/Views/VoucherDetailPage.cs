/*
 * Shows one member voucher's details and picks, from the voucher's status and utilization type,
 * which action the fixed bottom area offers: redeem for points, scan a merchant QR code, show the
 * voucher's code, enter a merchant code, or a two-tap confirm at the cashier.
 * BuildContentContainer creates the scrolling layout and the bottom layout, and setupLayout then
 * fills both, so it has to run after them. Every use or redeem goes through the view model's
 * UseVoucher or RedeemVoucher. On success the page sets App.Instance.IsReloadVoucher, hides the
 * remaining-quantity label and, for the use paths, sets memberVoucher.Status to USED locally.
 * Scanning spans two calls: ShowScanQRScreen raises scanQrCode and pushes a scan page, and
 * OnAppearing on the way back passes App.Instance.QrCodeData to CallbackScanQrCode. The enter-code
 * flow reuses the base page's confirmLayout overlay for a checkbox step, a code-entry step and a
 * success screen.
 */
namespace Wallet.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using XLabs.Forms.Controls;
    using Wallet.Models.Network;
    using Wallet.Utils;
    using Wallet.Views.Custom;
    using Wallet.Views.ViewCells;
    using Wallet.Models;
    using FFImageLoading.Forms;
    using Wallet.ViewModels;
    using Wallet.Helpers;
    using Plugin.Permissions.Abstractions;
    using Plugin.Permissions;

    /// <summary>
    /// The page is also its own MVVM view: GetMvvmView returns this, so the view model calls back
    /// into this instance through IVoucherDetailView.
    /// </summary>
    public class VoucherDetailPage : HeaderBasePage<IVoucherDetailView, VoucherDetailViewModel>, IVoucherDetailView
    {
        /// <summary>
        /// This key is passed with every control ID to CustomLabel, CustomButton and CustomImage,
        /// and it is set on the content container, so themed texts, colours and visibility are
        /// looked up under this page.
        /// </summary>
        protected override string pageId
        {
            get
            {
                return "VoucherDetailPage";
            }
        }

        /// <summary>
        /// Created in createVoucherImage and hidden by every successful use or redeem. setupLayout
        /// must therefore have run before any of those handlers fire.
        /// </summary>
        CustomLabel remainingLabel;
        protected bool scanQrCode = false;//不要因為掃完一次就永久關鎖。這變數表示接下來是否要執行掃描的功能。

        /// <summary>
        /// These four values are compared with UtilizationType after only the voucher's side is
        /// lower-cased. They must stay all lower case, or no voucher can ever match them.
        /// </summary>
        String Text_ScanMerchantQRCode = "scanmerchantqrcode";
        String Text_TapToUtilize = "taptoutilize";
        String Text_ShowQR = "showqr";
        String Text_ShowEnterCode = "entercode";

        /// <summary>
        /// Returning false tells the base page to leave out the menu button on this page.
        /// </summary>
        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        /// <summary>
        /// Assigned in setupLayout. The is* helpers treat a null voucher as false, but the builders
        /// read its members directly, so nothing may be built before it is set.
        /// </summary>
        MemberVoucher memberVoucher;
        StackLayout layout;
        /// <summary>
        /// Used as the outer margin of the scrolling layout and subtracted twice from screen
        /// widths. For example, a view width of 375 gives a 335-wide bottom barcode.
        /// </summary>
        private int marginVal = 20;
        /// <summary>
        /// Copied from the header bar's background in setupLayout. It colours the collected notice,
        /// the TYPE heading and the scan-to-use caption.
        /// </summary>
        Color textHighLightColor;
        /// <summary>
        /// The themed background of a TapInFrontBtn, read once in setupLayout. The two-tap utilize
        /// button and the page-wide tap handler restore it after the red confirm state, and it also
        /// fills the info boxes.
        /// </summary>
        Color buttonColor;
        /// <summary>
        /// btnTapInFront exists only when createButton_Utilize ran, and btnTapToUse only when
        /// createButton_TapToUse ran. The page tap handler touches btnTapInFront only while
        /// isTapInFrontFocus is true, which only that button's click sets.
        /// </summary>
        CustomButton btnTapInFront, btnRedempt, btnTapToUse;
        /// <summary>
        /// The rotated USED stamp over the voucher image. It starts hidden and is shown after a
        /// successful cashier use unless the HideStampUsed setting hides it.
        /// </summary>
        CustomImage imgUsedMarket;
        /// <summary>
        /// Added to contentContainer after the scroll view, so the action buttons and status text
        /// placed here sit outside the scrolling content.
        /// </summary>
        private CustomStackLayout layoutBottom;

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// The scanner page is pushed on top of this page, so returning from it raises OnAppearing
        /// again. That return is where the scan result gets picked up.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            //從Scan掃描之後
            if (scanQrCode)
            {
                // The flag is cleared before the callback, so a later reappearance does not repeat
                // the scan. QrCodeData is emptied only after its value has been passed in as an
                // argument, so the callback still sees the scanned string.
                Device.BeginInvokeOnMainThread(
                    delegate
                    {
                        scanQrCode = false;
                        this.CallbackScanQrCode(App.Instance.QrCodeData);
                        App.Instance.QrCodeData = "";
                    });
            }
        }
        /// <summary>
        /// Holds the two-tap cashier confirm. It is true after the first tap on the utilize button
        /// and goes back to false on the second tap or on a tap anywhere in the scrolling layout.
        /// </summary>
        bool isTapInFrontFocus = false;

        /// <summary>
        /// Builds the page skeleton: a scroll view around the main StackLayout, then layoutBottom
        /// below it. It clears IsReloadVoucher, which the use and redeem handlers set to true after
        /// a successful action.
        /// </summary>
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            App.Instance.IsReloadVoucher = false;
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            this.layout = new StackLayout
            {
                BackgroundColor = contentContainer.BackgroundColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(marginVal, marginVal),
                Spacing = 15
            };

            ScrollView scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = this.layout
            };

            // A tap anywhere in the scrolling layout cancels a pending cashier confirm. It
            // restores the button's normal caption and the themed colour that the first tap
            // replaced with red.
            this.layout.GestureRecognizers.Add(
                new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        if (isTapInFrontFocus)
                        {
                            isTapInFrontFocus = false;
                            btnTapInFront.Text = new CustomLabel("TapInFrontOfCashierToUseLabel", pageId).Text;
                            btnTapInFront.BackgroundColor = buttonColor;
                        }
                    })
                });

            contentContainer.Children.Add(scrollView);
            // A separate stack for the action buttons and status text. Its top margin of 20
            // separates it from the scroll view.
            layoutBottom = new CustomStackLayout(null, null)
            {
                BackgroundColor = contentContainer.BackgroundColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 10,
                Margin = new Thickness(marginVal, 20, marginVal, 0),
            };
            contentContainer.Children.Add(layoutBottom);
        }


        /// <summary>
        /// Called with the voucher to show. The order of the create* calls sets the top-to-bottom
        /// order of the sections in the scrolling layout. The if chain below then puts at most one
        /// status or action block in the bottom area, and the first matching condition wins.
        /// </summary>
        public void setupLayout(MemberVoucher _memberVoucher)
        {
            // Reports the view with the name and number combined, so name "Coffee" and number "V1"
            // are sent as "Coffee(V1)".
            TrackingManager.GetInstance().Access_VoucherInfo(_memberVoucher.VoucherName + "(" + _memberVoucher.VoucherNumber + ")");

            this.memberVoucher = _memberVoucher;
            // Both colours are read here, before any builder runs, because the builders and click
            // handlers use them.
            textHighLightColor = headerBarLayout.BackgroundColor;
            buttonColor = new CustomButton("TapInFrontBtn", pageId).BackgroundColor;

            createVoucherType();
            createVoucherImage();
            createLayoutIssuer();

            createLayoutDescription();
            createLayoutAvailableAt();
            createLayoutTermAndCondition();

            // For a used voucher, the app config decides whether the voucher number is drawn as a
            // code at the end of the scrolling content, offered through a popup button, or not
            // shown at all. This runs even when the status chain below picks fully utilized.
            if(isUsed())
            {
                switch (App.Instance.appConfig.UsedVoucherDisplayVoucherNumberType)
                {
                    case DisplayVoucherNumberType.NO_DISPLAY:
                        break;
                    case DisplayVoucherNumberType.BOTTOM:
                        createUI_QrOrBarCode_Bottom();
                        break;
                    case DisplayVoucherNumberType.SHOW_POPUP:
                        createUI_ShowPopup_Bottom();
                        break;
                }
            }

            // The checks run in priority order. A fully utilized voucher shows only the disabled
            // button, even if it also counts as used, and an expired voucher gets no bottom
            // content at all.
            if (isFullyUtilized())
            {
                createButton_FullyUtilized();
            }
            else if (isUsed())
            {

                createTextVoucherUsed();
            }
            else if (isCollected())
            {
                createTextVoucherCollected();
            }
            else if (memberVoucher.isExpiredStatus())
            {

            }
            else if(isScanMerchantQRCode())
            {
                createButton_TapToUse();
            }
            else if(isRedeem())
            {
                createButton_Redeem();
            }
            else if(isShowQR())
            {
                createButton_ScanToUse_NEW();
            }
            else
            {
                // In the fallback branch the two checks are separate. An active voucher of type
                // "entercode" gets the enter-code button, and a "taptoutilize" or empty
                // utilization type gets the cashier button.
                if (memberVoucher.isActiveStatus() && isShowEnterCode())
                {
                    createButton_EnterCode();
                }
                if (isTapToUtilize() || memberVoucher.UtilizationType.ToLower().Equals(""))
                {
                    createButton_Utilize();
                }
            }
        }

        /// <summary>
        /// Draws the voucher number as a CODE_128 barcode when the config asks for BAR_CODE, and as
        /// a QR code otherwise. The code is sized to the view width minus both margins, with the
        /// configured height. It is appended to the scrolling layout, so it lands after whatever is
        /// already there, including when a successful cashier use adds it later.
        /// </summary>
        private void createUI_QrOrBarCode_Bottom()
        {
            var width = (int)App.Instance.ViewWidth - 2 * marginVal;
            var height = App.Instance.appConfig.UsedVoucherDisplayVoucherNumberCodeHeight;

            var barcodeView = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
            {
                BarcodeFormat = App.Instance.appConfig.UsedVoucherDisplayVoucherNumberCodeType == BarCodeFormat.BAR_CODE ? ZXing.BarcodeFormat.CODE_128 : ZXing.BarcodeFormat.QR_CODE
            };
            barcodeView.BarcodeOptions = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 1,
                PureBarcode = false,
                DisableECI = false
            };

            barcodeView.VerticalOptions = LayoutOptions.Center;
            barcodeView.HorizontalOptions = LayoutOptions.Center;
            barcodeView.Aspect = Aspect.Fill;
            barcodeView.BarcodeValue = memberVoucher.VoucherNumber;
            barcodeView.WidthRequest = width;
            barcodeView.HeightRequest = height;
            layout.Children.Add(barcodeView);
        }

        /// <summary>
        /// Used-voucher alternative to the inline code. The button opens a popup whose
        /// QR-or-barcode choice follows the same used-voucher config value as
        /// createUI_QrOrBarCode_Bottom.
        /// </summary>
        private void createUI_ShowPopup_Bottom()
        {
            var btn = new CustomButton("UsedVoucherVoucherNumberDisplayBtnText", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10, 10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btn.Clicked += ButtonClicked_ShowPopupQR;

            layout.Children.Add(btn);
        }

        /// <summary>
        /// Adds the button that starts the enter-code flow to the bottom area.
        /// </summary>
        private void createButton_EnterCode()
        {
            var btn = new CustomButton("ShowEnterCodeBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10, 10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btn.Clicked += ButtonClicked_EnterCode;

            // The caption comes from the themed ShowEnterCodeBtn text. When that text is empty it
            // falls back to the EnterCodeLabel text.
            String buttonTitle = new CustomLabel("EnterCodeLabel", pageId).Text;
            if (!String.IsNullOrEmpty(btn.Text))
            {
                buttonTitle = btn.Text;
            }
            btn.Text = buttonTitle;

            layoutBottom.Children.Add(btn);
        }

        /// <summary>
        /// Opens the first step of the enter-code flow in the confirm overlay.
        /// </summary>
        private void ButtonClicked_EnterCode(object sender, EventArgs e)
        {
            CreateEnterCodeAcceptLayout();
        }
        /// <summary>
        /// Replaces the overlay content with the success screen after a code-based use succeeds. It
        /// shows a check image, a title, a message and a button back to the voucher list.
        /// </summary>
        protected void CreateSuccessLayoutWithEnterCode()
        {

            // The overlay is cleared first because it still holds the code-entry step.
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;


            var layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(16, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
            };

            // All proportional flags with (0.5, 0.5, 1, 1) make the content fill the whole
            // overlay, centred.
            confirmLayout.Children.Add(layout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

            // Only the one theme named here gets the cream background on both the overlay and its
            // content. Every other theme gets white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                layout.BackgroundColor = Color.FromHex("#ffffff");
                confirmLayout.BackgroundColor = Color.White;
            }
            else
            {
                confirmLayout.BackgroundColor = Color.FromHex("#FFFBF5");
                layout.BackgroundColor = Color.FromHex("#FFFBF5");
            }
            var image = new CachedImage
            {
                Source = ThemeHelper.ImageResourceForImageName("check_transparent.png"),
                WidthRequest = 65,
                HeightRequest = 65,
                Margin = new Thickness(0, 0, 0, 32)
            };
            layout.Children.Add(image);

            var successLb = new CustomLabel("SuccessTitle", pageId);
            // The themed SuccessTitle text is upper-cased. When it is empty, Message.Success is
            // shown as it is.
            var titleLb = new CustomLabel
            {
                Text = (string.IsNullOrEmpty(successLb.Text)) ? Message.Success : successLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 28,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.63)
            };
            layout.Children.Add(titleLb);

            var successDescLb = new CustomLabel("EnterCode_SuccessContent", pageId);
            // When EnterCode_SuccessContent has no text, the generic "successfully utilized" label
            // is used instead.
            var sucsessMsg = (string.IsNullOrEmpty(successDescLb.Text)) ? new CustomLabel("YouHaveSuccessfullyUtilizedTheVoucherLabel", pageId).Text : successDescLb.Text;
            var successDescLabel = new CustomLabel
            {
                Text = sucsessMsg,
                TextColor = Color.FromHex("#323232"),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 48),
            };
            layout.Children.Add(successDescLabel);

            var viewMyRewardText = new CustomLabel("ViewMyRewardText", pageId);
            // Borrows the LoginPage SignInButton styling. The caption comes from ViewMyRewardText,
            // or "VIEW MY REWARDS" when that is empty, and is always upper-cased.
            var signInButton = new CustomButton("SignInButton", "LoginPage")
            {
                Text = (string.IsNullOrEmpty(viewMyRewardText.Text)) ? "View my rewards".ToUpper() : viewMyRewardText.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            layout.Children.Add(signInButton);
            // Pops the flyout detail stack back to its root, then opens the voucher list menu
            // entry. The cast assumes MainContentPage is a FlyoutPage.
            signInButton.Clicked += async (s, e) =>
            {
                await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync();
                App.Instance.OpenMenuOfType<VoucherListPage>();
            };
        }

        /// <summary>
        /// Step marker for the enter-code flow. False means the checkbox step is showing; true
        /// means the code-entry step has been shown and the next accepted tap submits the code.
        /// </summary>
        bool isConfirmLayoutShowed = false;
        /// <summary>
        /// Builds the first step of the enter-code flow in the confirm overlay. It has a header
        /// with a close button and a title, the voucher's name, code and expiry, and two
        /// checkboxes. The confirm button stays disabled until both boxes are ticked.
        /// </summary>
        protected void CreateEnterCodeAcceptLayout()
        {
            // Reset on every opening, so a flow that was closed half way always starts again at
            // the checkbox step.
            isConfirmLayoutShowed = false;
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;

            var layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
            };
            // Proportional (0.5, 0, 1, 1) anchors the content to the top of the overlay at full
            // size, unlike the centred success screen.
            confirmLayout.Children.Add(layout, new Rectangle(0.5, 0, 1, 1), AbsoluteLayoutFlags.All);

            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                layout.BackgroundColor = Color.FromHex("#ffffff");
                confirmLayout.BackgroundColor = Color.White;
            }
            else
            {
                confirmLayout.BackgroundColor = Color.FromHex("#FFFBF5");
                layout.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            var headerBgLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };
            layout.Children.Add(headerBgLayout);
            // On iOS the header content starts 25 units lower.
            if (Device.RuntimePlatform == Device.iOS)
            {
                headerBgLayout.Padding = new Thickness(0, 25, 0, 0);
            }


            //Close button
            var btnIV = new CachedImage
            {
                Source = ThemeHelper.ImageResourceForImageName("close_btn.png"),
                WidthRequest = 25,
                HeightRequest = 25
            };
            var closeTapGesture = new TapGestureRecognizer();
            // Closing animates the overlay away over 150 ms through the base page's helper. The
            // step flag is left as it is, because the next opening resets it.
            closeTapGesture.Tapped += (s, e) =>
            {
                AnimationHideConfirmLayout(layout, 150);
            };
            btnIV.GestureRecognizers.Add(closeTapGesture);
            // Only Y is proportional here, so the close icon sits 20 units from the left edge and
            // is centred vertically in the 60-high header.
            headerBgLayout.Children
                        .Add(btnIV, new Rectangle(20, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize),
                        AbsoluteLayoutFlags.YProportional);

            //Title 
            var titleLb = new CustomLabel("UtilizeVoucherLabel", pageId)
            {
                FontSize = 22,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            headerBgLayout.Children
                        .Add(titleLb, new Rectangle(
                            0.5,
                            0.5,
                            AbsoluteLayout.AutoSize,
                            AbsoluteLayout.AutoSize),
                        AbsoluteLayoutFlags.PositionProportional);


            var bottomLineView = new BoxView()
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2
            };
            layout.Children.Add(bottomLineView);
            var bodyLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Margin = new Thickness(20, 20)
            };
            layout.Children.Add(bodyLayout);


            //body content            
            var titleContent1Lb = new CustomLabel("EnterCode_TitleText", pageId) {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 20,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8
            };
            bodyLayout.Children.Add(titleContent1Lb);

            var lbVoucherNameBottomLine = new BoxView()
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            bodyLayout.Children.Add(lbVoucherNameBottomLine);
            // A null voucher name is shown as an empty label instead of being passed through.
            string voucherName;
            if (memberVoucher.VoucherName == null)
                voucherName = "";
            else
                voucherName = memberVoucher.VoucherName;
            var lbVoucherName = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = voucherName,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 20,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8
            };
            bodyLayout.Children.Add(lbVoucherName);

            // The reference number follows a fixed English prefix. It is not read from the themed
            // text.
            var lbVoucherCode = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = "Voucher Code: " + memberVoucher.RefNumber,
                FontSize = 16,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8
            };
            bodyLayout.Children.Add(lbVoucherCode);

            var lbExpiryDate = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = DateTimeExtension.caculateDayLeft_V2(memberVoucher.ExpiryDate, false, "dd MMMM yyyy"),
                FontSize = 16,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8
            };
            bodyLayout.Children.Add(lbExpiryDate);
            //footer layout
            var footerLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10
            };
            layout.Children.Add(footerLayout);

            var footerBoxView1 = new BoxView()
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2
            };
            footerLayout.Children.Add(footerBoxView1);

            // Each checkbox change re-runs CheckChanged, so ticking or unticking either box
            // immediately updates the confirm button.
            cbx1_View = new CustomCheckBoxView_v3("","UtilizeVoucherCbx1_Text", pageId);
            cbx1_View.Margin = new Thickness(10, 10);
            footerLayout.Children.Add(cbx1_View);
            cbx1_View.CheckBox.CheckedChanged += (s, e) =>
            {
                CheckChanged();
            };
            
            // bottom line 1
            var footerBoxView2 = new BoxView()
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5,
                Margin = new Thickness(10, 0, 10, 0)
            };
            footerLayout.Children.Add(footerBoxView2);
            
            //CheckBox Layout 2
            cbx2_View = new CustomCheckBoxView_v3("", "UtilizeVoucherCbx2_Text", pageId);
            cbx2_View.Margin = new Thickness(10, 10);
            footerLayout.Children.Add(cbx2_View);
            cbx2_View.CheckBox.CheckedChanged += (s, e) =>
            {
                CheckChanged();
            };

            // bottom line 2
            var footerBoxView3 = new BoxView()
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5,
                Margin = new Thickness(10, 0, 10, 0)
            };
            footerLayout.Children.Add(footerBoxView3);
            
            // Login Button
            var loginBtnLayout = new AbsoluteLayout()
            {
                Margin = new Thickness(10, 10, 10, 20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 46
            };
            footerLayout.Children.Add(loginBtnLayout);

            // The same button and its overlaid caption serve both steps. Its Clicked handler runs
            // the step switch and, on a later tap, submits the code.
            signInButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            signInButton.Clicked += async(s, e) =>
            {
                // DisableLogInButton marks the disabled state only with TabIndex -1 and does not
                // clear IsEnabled. Taps still arrive here and are dropped by this check.
                if (signInButton.TabIndex == -1)
                {
                    return;
                }

                // The first accepted tap, with both boxes ticked, only sets the flag, and the code
                // after this if turns the overlay into the code-entry step. A later accepted tap
                // clears the flag, hides the overlay and sends the typed code to UseVoucher.
                if (!isConfirmLayoutShowed)
                {
                    isConfirmLayoutShowed = true;
                }
                else
                {
                    isConfirmLayoutShowed = false;
                    AnimationHideConfirmLayout(layout, 150);
                    var isSuccessful = await viewModel.UseVoucher(this.memberVoucher, codeEntry.Text);
                    // On success the page asks for a voucher reload, hides the remaining count,
                    // marks the local voucher USED and swaps the overlay to the success screen.
                    if (isSuccessful)
                    {
                        App.Instance.IsReloadVoucher = true;
                        remainingLabel.IsVisible = false;
                        memberVoucher.Status = VoucherStatus.USED.ToString();
                        CreateSuccessLayoutWithEnterCode();
                    }
                }

                // Rebuilds the overlay for code entry: a new title, an emptied body, and the
                // checkbox footer removed. The confirm caption is set on lbLoginBtn because the
                // button's own text stays empty.
                titleLb.Text = new CustomLabel("MerchantVerificationCodeLabel", pageId).Text;
                bodyLayout.Children.Clear();
                layout.Children.Remove(footerLayout);
                lbLoginBtn.Text = new CustomLabel("EnterCode_ConfirmBtn", pageId).Text;
                // The confirm button starts disabled here and is turned back on by the entry's
                // TextChanged handler once a code is typed.
                DisableLogInButton();

                View codeEntryView;
                // The entry control comes back through the out parameter and is kept in the
                // codeEntry field, which the submit path later reads.
                var codeEntryLayout = UserEntryCell.BuildEntryLayout_NoConfgi(out codeEntry, out codeEntryView, "Code", "Code", true, pageId, Keyboard.Default, false, null, false, true, false);
                bodyLayout.Children.Add(codeEntryLayout);
                bodyLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

                // The entry's title is taken to be the first child of the returned layout and is
                // restyled to match the other body labels.
                var codeTitleLabel = (CustomLabel)codeEntryLayout.Children.ElementAt(0);
                if (codeTitleLabel != null)
                {
                    codeTitleLabel.FontSize = 20;
                    codeTitleLabel.FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi");
                    codeTitleLabel.Opacity = 0.8;
                }

                // The maximum code length comes from the themed EnterCode_MaxLength text. A text
                // of "8" allows 8 characters, while an empty, missing or non-numeric text makes
                // int.Parse throw and the length falls back to 6.
                try
                {
                    var maxLengthLabel = new CustomLabel("EnterCode_MaxLength", pageId);
                    codeEntry.MaxLength = int.Parse(maxLengthLabel.Text);
                }
                catch (Exception)
                {
                    codeEntry.MaxLength = 6;
                }

                // The confirm button is enabled only while the entry has text, so clearing the
                // field disables it again.
                codeEntry.TextChanged += (s1, e1) =>
                {
                    if (!codeEntry.Text.IsNullOrEmpty())
                    {
                        EnableLogInButton();
                    }
                    else
                    {
                        DisableLogInButton();
                    }
                };

                // Places the confirm button under the code entry inside the body, since the footer
                // that held it was removed above.
                bodyLayout.Children.Add(loginBtnLayout);
            };
            // The button spans the full width of its 46-high holder. lbLoginBtn is added
            // afterwards in the same spot, so it draws on top as the visible caption.
            loginBtnLayout.Children.Add(signInButton,
                new Rectangle(0.5,
                            0.5,
                            1,
                            46), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
            var btnStr = new CustomLabel("EnterCodeBtn_label", pageId).Text;
            // The button's own text is blanked and the caption is shown by lbLoginBtn. Caption
            // changes must therefore go through lbLoginBtn.Text.
            signInButton.Text = "";

            //Login label            
            lbTempLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage");
            lbLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            lbLoginBtn.Text = btnStr;
            loginBtnLayout.Children.Add(lbLoginBtn,
                new Rectangle(0.5,
                            0.5,
                            AbsoluteLayout.AutoSize,
                            46),
                    AbsoluteLayoutFlags.PositionProportional);

            // The flow opens with the confirm button disabled until both checkboxes are ticked.
            DisableLogInButton();
        }


        /// <summary>
        /// Shared by the enter-code overlay, its click handler and the enable and disable helpers.
        /// They are reassigned each time the overlay is rebuilt.
        /// </summary>
        Wallet.Views.Custom.CustomButton signInButton;
        Wallet.Views.Custom.CustomLabel lbTempLoginBtn, lbLoginBtn;
        Wallet.Views.Custom.CustomCheckBoxView_v3 cbx1_View, cbx2_View;
        Wallet.Views.Custom.CustomEntryEx codeEntry;

        /// <summary>
        /// Both checkboxes must be ticked to enable the confirm button. Unticking either one
        /// disables it again.
        /// </summary>
        void CheckChanged()
        {
            if (cbx1_View.CheckBox.Checked && cbx2_View.CheckBox.Checked)
            {
                EnableLogInButton();
            }
            else
            {
                DisableLogInButton();
            }
        }

        /// <summary>
        /// Disabled is shown by grey colours plus the TabIndex -1 marker that the click handler
        /// checks. IsEnabled is not changed.
        /// </summary>
        void DisableLogInButton()
        {
            signInButton.TabIndex = -1;
            signInButton.BackgroundColor = Color.FromHex("#e3e3e3");
            signInButton.TextColor = Color.FromHex("#ffffff");
            lbLoginBtn.TextColor = lbTempLoginBtn.DeselectedTextColor;

        }

        /// <summary>
        /// Clears the TabIndex marker, restores the theme button colour and full opacity, and
        /// copies the themed caption colour back onto lbLoginBtn.
        /// </summary>
        void EnableLogInButton()
        {
            signInButton.TabIndex = 0;
            signInButton.BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"));
            signInButton.IsEnabled = true;
            signInButton.Opacity = 1;

            lbLoginBtn.TextColor = lbTempLoginBtn.TextColor;
            lbLoginBtn.Opacity = 1;

        }

        /// <summary>
        /// Like the other type checks, a null voucher gives false, and the type is lower-cased
        /// before comparing, so "EnterCode" matches "entercode".
        /// </summary>
        private bool isShowEnterCode()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ShowEnterCode) ?? false;
        }

        /// <summary>
        /// The status checks defer to MemberVoucher's own status methods and report false when no
        /// voucher is set yet.
        /// </summary>
        private bool isUsed()
        {
            return memberVoucher?.isUsedStatus() ?? false;
        }

        private bool isCollected()
        {
            return memberVoucher?.isCollectedStatus() ?? false;
        }

        private bool isRedeem()
        {
            return memberVoucher?.isRedeemStatus() ?? false;
        }

        private bool isFullyUtilized()
        {
            return memberVoucher?.isFullyUtilizedStatus() ?? false;
        }

        private bool isScanMerchantQRCode()
        {
            // Selects the merchant QR scan flow, for example for a UtilizationType of
            // "ScanMerchantQRCode".
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ScanMerchantQRCode) ?? false;
        }

        private bool isTapToUtilize()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_TapToUtilize) ?? false;
        }

        private bool isShowQR()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ShowQR) ?? false;
        }

        /// <summary>
        /// Draws the voucher image at full content width. Its height comes from the configured
        /// width-to-height ratio: a page width of 375 and a ratio of 1.5 give (375 - 40) / 1.5 =
        /// 223.33, truncated to 223. The used stamp and the remaining-count label are layered over
        /// the image.
        /// </summary>
        private void createVoucherImage()
        {
            double width = App.Instance.MainPageWidth;
            double height = App.Instance.MainPageHeight;
            float aspectRadio = App.Instance.appConfig.VoucherImageWidthHeightAspectRatio;
            int heightOfImage = (int)(((int)width - 2 * marginVal) / aspectRadio);

            AbsoluteLayout holder = new AbsoluteLayout();
            holder.WidthRequest = layout.Width;
            holder.HeightRequest = heightOfImage;
            this.layout.Children.Add(holder);

            
            CachedImage image = new CachedImage();
            image.WidthRequest = layout.Width;
            image.HeightRequest = heightOfImage;
            image.Aspect = Aspect.AspectFill;
            image.Source = memberVoucher.Image;

            // The image fills the whole holder, and AspectFill crops it to that height.
            holder.Children.Add(image, new Rectangle(0.5, 0.5, 1.0, 1.0), AbsoluteLayoutFlags.All);

            float scale = 1.7f;
            imgUsedMarket = new CustomImage("Used_Image_Marker", pageId)
            {
                Rotation = -30,
                Aspect = Aspect.AspectFit,
                IsVisible = false,
            };
            // The stamp is centred at a fixed 170 by 69.7 (100 by 41 scaled by 1.7), rotated -30
            // degrees, and stays hidden until a cashier use succeeds.
            holder.Children.Add(imgUsedMarket, new Rectangle(0.5, 0.5, 100 * scale, 41 * scale), AbsoluteLayoutFlags.PositionProportional);

            //Left remaining label
            remainingLabel = new CustomLabel("RemainingLabel", pageId)
            {
                IsVisible = false,
            };
            // Proportional position (0, 0) pins the remaining-count label to the top-left corner
            // of the image.
            holder.Children.Add(remainingLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            

            // Only an active voucher with a positive remaining quantity gets the count. The
            // label's visibility then follows the themed label, whose text is a format string:
            // "{0} left" with 3 remaining shows "3 left".
            if(memberVoucher.isActiveStatus() && memberVoucher.RemainingUtilizedQuantity > 0)
            {
                remainingLabel.IsVisible = true;
                CustomLabel activeVoucherRemaingLabel = new CustomLabel("QualityLeftForActiveUtilizedVoucher_Label", pageId);
                remainingLabel.IsVisible = activeVoucherRemaingLabel.IsVisible;

                remainingLabel.Text = string.Format(activeVoucherRemaingLabel.Text,memberVoucher.RemainingUtilizedQuantity);
            }
        }

        /// <summary>
        /// Adds the voucher name and the short description under the image. A null name or
        /// description shows as an empty label.
        /// </summary>
        private void createLayoutIssuer()
        {
            var stackLayout = new StackLayout()
            {
                Spacing = 0,
            };
            layout.Children.Add(stackLayout);

            var label = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = memberVoucher.VoucherName == null ? "" : memberVoucher.VoucherName
            };
            stackLayout.Children.Add(label);

            var descriptionLabel = new CustomLabel("ShortDescLabel", pageId)
            {
                Text = memberVoucher?.ShortDescription ?? "",
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 13,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232"))
            };
            descriptionLabel.FixLineHeightiOS_UI();
            stackLayout.Children.Add(descriptionLabel);
        }

        /// <summary>
        /// Builds the two header rows. The first holds the points cost for redeemable vouchers,
        /// physical or e-voucher depending on whether VoucherForm is "P", and the voucher number
        /// when there is one. The second holds the expiry or redeem-by text and, when the voucher
        /// asks for it, the reference number.
        /// </summary>
        private void createVoucherType()
        {
            var vouherTypeLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
            };
            layout.Children.Add(vouherTypeLayout);

            var typeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            vouherTypeLayout.Children.Add(typeLayout);


            if (memberVoucher.isRedeemStatus())
            {
                var pointsLabel = new CustomLabel("PointsLabel", pageId)
                {
                    Text = memberVoucher.CostValue.ToString() + " " + Message.Points,
                    Margin = new Thickness(0, 0, 20, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Start
                };
                typeLayout.Children.Add(pointsLabel);
            }

            bool isPhysicalVoucher = memberVoucher.VoucherForm.Equals("P");
            var voucherTypeLabel = new CustomLabel("VoucherTypeLabel", pageId)
            {
                Text = isPhysicalVoucher ? Message.PhysicalVoucher : Message.EVoucher,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            typeLayout.Children.Add(voucherTypeLabel);

            //Voucher Number
            if (!string.IsNullOrEmpty(memberVoucher.VoucherNumber))
            {
                var referenceNameLabel = new CustomLabel("VoucherNumberLabel", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                typeLayout.Children.Add(referenceNameLabel);

                // When no themed caption exists for the number, "Item NO" is shown instead.
                if (string.IsNullOrEmpty(referenceNameLabel.Text))
                {
                    referenceNameLabel.Text = "Item NO";
                }

                var referenceNumberLabel = new CustomLabel("ExpireLabel", pageId)
                {
                    Text = memberVoucher.VoucherNumber,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                referenceNumberLabel.FixLineHeightiOS_UI();
                typeLayout.Children.Add(referenceNumberLabel);
            }

            var expireLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            vouherTypeLayout.Children.Add(expireLayout);

            var expireLabel = new CustomLabel("ExpireLabel", pageId)
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            expireLabel.FixLineHeightiOS_UI();
            expireLayout.Children.Add(expireLabel);



            // Redeemable vouchers show a redeem-by date built from EndDate. All other vouchers
            // show validity from ExpiryDate. The exact text "No Expiry" is shown as it is, and any
            // other result is put into the ExpriredDayFormatLabel format.
            if (memberVoucher.isRedeemStatus())
            {
                expireLabel.Text = String.Format(new CustomLabel("RedeemByLabel", pageId).Text, DateTimeExtension.caculateDayLeftForRedeem_FullScreen(memberVoucher.EndDate));
            }
            else
            {
                var dateExpire = DateTimeExtension.caculateDayForValidity(memberVoucher.ExpiryDate);
                if (dateExpire.Equals("No Expiry"))
                {
                    expireLabel.Text = dateExpire;
                }
                else
                {
                    expireLabel.Text = string.Format(new CustomLabel("ExpriredDayFormatLabel", pageId).Text, dateExpire);
                }
            }

            //Reference Number
            if (memberVoucher.HasShowReferenceNumber())
            {
                var referenceLabel = new CustomLabel("VoucherReferenceLabel", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                expireLayout.Children.Add(referenceLabel);

                // When no themed caption exists for the reference, "Ref:" is shown instead.
                if (string.IsNullOrEmpty(referenceLabel.Text))
                {
                    referenceLabel.Text = "Ref:";
                }

                var referenceCodeLabel = new CustomLabel("ExpireLabel", pageId)
                {
                    Text = memberVoucher.RefNumber,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                referenceCodeLabel.FixLineHeightiOS_UI();
                expireLayout.Children.Add(referenceCodeLabel);
            }
        }

        /// <summary>
        /// Builds a TYPE heading over a physical-for-collection or electronic-in-wallet text,
        /// chosen by VoucherForm "P" as in createVoucherType.
        /// </summary>
        private void createLayoutType()
        {
            var representativeLayout = new StackLayout()
            {
                Spacing = 0,
            };
            layout.Children.Add(representativeLayout);
            var representativeRegion = new Label
            {
                Text = "TYPE",
                FontSize = 13,
                TextColor = textHighLightColor,
                FontAttributes = FontAttributes.Bold
            };
            representativeLayout.Children.Add(representativeRegion);

            string representativeValue = "";
            if (memberVoucher.VoucherForm.Equals("P"))
            {
                representativeValue = new CustomLabel("PhysicalForCollectionLabel", pageId).Text;
            }
            else
            {
                representativeValue = new CustomLabel("ElectronicInWalletLabel", pageId).Text;
            }
            var regionContent = new Label
            {
                Text = representativeValue,
                FontSize = 13,
                TextColor = Color.Black
            };
            representativeLayout.Children.Add(regionContent);

        }

        /// <summary>
        /// The whole section is skipped when AvailableAt is null or empty, so no empty heading
        /// appears.
        /// </summary>
        private void createLayoutAvailableAt()
        {
            if (string.IsNullOrEmpty(memberVoucher.AvailableAt)) { return; }

            var availableAtLayout = new StackLayout()
            {
                Spacing = 0,
            };
            layout.Children.Add(availableAtLayout);

            var titleNameLabel = new CustomLabel("AvailableAtLabel", pageId)
            {
                Margin = new Thickness(0, 20, 0, 8),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2000000476837158)
            };
            availableAtLayout.Children.Add(titleNameLabel);

            var availableAtLabel = new CustomLabel("AvailableAtContentLabel", pageId)
            {
                Text = memberVoucher.AvailableAt == null ? "" : memberVoucher.AvailableAt,
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8
            };
            availableAtLabel.FixLineHeightiOS_UI();
            availableAtLayout.Children.Add(availableAtLabel);
        }

        /// <summary>
        /// Unlike the available-at and terms sections, the description is always added, even when
        /// its text is empty.
        /// </summary>
        private void createLayoutDescription()
        {
            var descriptionLayout = new StackLayout()
            {
                Spacing = 0,
            };
            layout.Children.Add(descriptionLayout);

            var descriptionContentLabel = new CustomLabel("LongDescContentLabel", pageId)
            {
                Text = memberVoucher.VoucherDescription,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 17,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8
            };
            descriptionContentLabel.FixLineHeightiOS_UI();
            descriptionLayout.Children.Add(descriptionContentLabel);

        }

        /// <summary>
        /// The whole section is skipped when there are no terms, so the null check inside the
        /// initializer never sees null.
        /// </summary>
        private void createLayoutTermAndCondition()
        {
            if (string.IsNullOrEmpty(memberVoucher.TermsAndConditions)) { return; }

            var termLayout = new StackLayout()
            {
                Spacing = 0,
            };
            layout.Children.Add(termLayout);

            var tearmAndConditionLabel = new CustomLabel("TermAndConditionLabel", pageId)
            {
                Margin = new Thickness(0, 20, 0, 8),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2000000476837158)
            };
            termLayout.Children.Add(tearmAndConditionLabel);

            var tearmAndConditionContentLabel = new CustomLabel("TermAndConditionContentLabel", pageId)
            {
                Text = memberVoucher.TermsAndConditions == null ? "" : memberVoucher.TermsAndConditions,
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8
            };
            tearmAndConditionContentLabel.FixLineHeightiOS_UI();
            termLayout.Children.Add(tearmAndConditionContentLabel);
        }

        /// <summary>
        /// Returns an unattached 60-high box in the button colour with a white title over bold
        /// white content. The caller decides where it goes.
        /// </summary>
        private StackLayout createLayoutBoxInfo(string title, string content)
        {
            var container = new StackLayout
            {
                BackgroundColor = buttonColor,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
                Spacing = 0
            };

            var titleLabel = new Label
            {
                Text = title,
                FontSize = 13,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };

            container.Children.Add(titleLabel);

            var contentLabel = new Label
            {
                Text = content,
                FontSize = 14,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };

            container.Children.Add(contentLabel);

            return container;
        }

        /// <summary>
        /// Status text for used vouchers in the bottom area. It shows "this voucher is" followed by
        /// USED, or by COLLECTED when Status is exactly "COLLECTED", then the location and date of
        /// use, with "N/A" when either is missing.
        /// </summary>
        private void createTextVoucherUsed()
        {
            StackLayout container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 20)
            };
            layoutBottom.Children.Add(container);

            String statusText = new CustomLabel("USED_Label", pageId).Text;

            if (memberVoucher.Status.Equals("COLLECTED"))
            {
                statusText = new CustomLabel("COLLECTED_Label", pageId).Text;
            }

            var lbl = new Label
            {
                Text = new CustomLabel("ThisVoucherIsLabel", pageId).Text + " " + statusText,
                FontSize = 20,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            container.Children.Add(lbl);

            var lbl1 = new Label
            {
                Text = string.IsNullOrEmpty(memberVoucher.UtilizeLocationName) ? "N/A" : memberVoucher.UtilizeLocationName,
                FontSize = 12,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            container.Children.Add(lbl1);

            // The date is shown as day-month-year with 12-hour time and an AM/PM marker.
            var lbl2 = new Label
            {
                Text = memberVoucher.UtilizeDate != null ? memberVoucher.UtilizeDate.Value.ToString("dd-MM-yyyy hh:mmtt") : "N/A",
                FontSize = 12,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            container.Children.Add(lbl2);
        }

        /// <summary>
        /// The collected notice goes into the scrolling layout, not the bottom area, in the header
        /// colour.
        /// </summary>
        private void createTextVoucherCollected()
        {
            StackLayout container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            layout.Children.Add(container);

            var lbl = new Label
            {
                Text = Message.VoucherNeedToBeCollectedText,
                FontSize = 20,
                TextColor = textHighLightColor,
                HorizontalTextAlignment = TextAlignment.Center
            };
            container.Children.Add(lbl);
        }

        /// <summary>
        /// The button starts the merchant QR scan. It is kept in a field so a successful scan can
        /// disable it.
        /// </summary>
        private void createButton_TapToUse()
        {
            btnTapToUse = new CustomButton("TapToUseBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            btnTapToUse.Clicked += ButtonClicked_TapToUse;
            layoutBottom.Children.Add(btnTapToUse);
        }

        /// <summary>
        /// Shows the points cost above the redeem button. When the user's points are below the
        /// cost, the button shows the not-enough-points text and is greyed and disabled from the
        /// start.
        /// </summary>
        private void createButton_Redeem()
        {
            CustomLabel costLabel = new CustomLabel("CostPointsLabel", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            costLabel.Text = new CustomLabel("CostsLabel", pageId).Text + ": " + memberVoucher.CostValue.ToString() + " " + Message.Points;
            layoutBottom.Children.Add(costLabel);

            btnRedempt = new CustomButton("RedemptBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            btnRedempt.Clicked += ButtonClicked_RedeemVoucher;
            layoutBottom.Children.Add(btnRedempt);

            if (!isEnoughPointsToRedeem())
            {
                btnRedempt.Text = new CustomLabel("NotEnoughPointToRedeemLabel", pageId).Text;
                disableButton(btnRedempt);
            }
        }

        /// <summary>
        /// Reuses the cashier button styling, but the button is greyed, disabled and captioned
        /// fully utilized, so it reads as a final state.
        /// </summary>
        private void createButton_FullyUtilized()
        {
            var btnFullyUtilized = new CustomButton("TapInFrontBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            btnFullyUtilized.Text = new CustomLabel("FullyUtilizedLabel", pageId).Text;
            disableButton(btnFullyUtilized);
            layoutBottom.Children.Add(btnFullyUtilized);
        }

        /// <summary>
        /// Stored in btnTapInFront so the page-wide tap handler can reset its confirm state.
        /// </summary>
        private void createButton_Utilize()
        {
            btnTapInFront = new CustomButton("TapInFrontBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            btnTapInFront.Clicked += ButtonClicked_TapInFrontOfCashierToUse;
            layoutBottom.Children.Add(btnTapInFront);
        }

        /// <summary>
        /// This button shows the voucher's own code, which ButtonClicked_ScanToUse asks the view
        /// model to display.
        /// </summary>
        private void createButton_ScanToUse_NEW()
        {
            var btnShowQr = new CustomButton("ShowQrToUseBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 0, 20)
            };
            btnShowQr.Clicked += ButtonClicked_ScanToUse;
            layoutBottom.Children.Add(btnShowQr);
        }

        /// <summary>
        /// Builds a fixed 200 by 200 QR code of the voucher number under a "Scan to Use" caption.
        /// </summary>
        private void createButton_ScanToUse()
        {
            StackLayout container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            layoutBottom.Children.Add(container);

            var lbl = new Label
            {
                Text = "Scan to Use",
                FontSize = 20,
                TextColor = textHighLightColor,
                HorizontalTextAlignment = TextAlignment.Center
            };
            container.Children.Add(lbl);

            var barcodeView = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView();
            barcodeView.WidthRequest = 200;
            barcodeView.HeightRequest = 200;
            barcodeView.HorizontalOptions = LayoutOptions.Center;
            barcodeView.VerticalOptions = LayoutOptions.Center;
            barcodeView.BarcodeValue = memberVoucher.VoucherNumber;
            barcodeView.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcodeView.BarcodeOptions = new ZXing.QrCode.QrCodeEncodingOptions
            {
                Height = 200,
                Width = 200,
                Margin = 1
            };
            barcodeView.Aspect = Aspect.AspectFill;
            container.Children.Add(barcodeView);
        }

        public override IVoucherDetailView GetMvvmView()
        {
            return this;
        }

        public void UseVoucherFinished(bool isSuccessful)
        {
        }

        /// <summary>
        /// Runs the base close handling first and then HandleAction.
        /// </summary>
        public override void OnShowQrCodeCloseAction()
        {
            base.OnShowQrCodeCloseAction();
            this.HandleAction();
        }

        /// <summary>
        /// The view model shows the voucher number as a QR code when VoucherCodeImageDisplay is
        /// QR_CODE, and as a barcode otherwise.
        /// </summary>
        private void ButtonClicked_ScanToUse(object sender, EventArgs e)
        {
            viewModel.ShowQRCodeOrBarCodeImage(App.Instance.appConfig.VoucherCodeImageDisplay == BarCodeFormat.QR_CODE,
                                               memberVoucher.VoucherNumber,
                                               memberVoucher.VoucherName);
        }

        private void ButtonClicked_ShowPopupQR(object sender, EventArgs e)
        {
            viewModel.ShowQRCodeOrBarCodeImage(App.Instance.appConfig.UsedVoucherDisplayVoucherNumberCodeType == BarCodeFormat.QR_CODE,
                                               memberVoucher.VoucherNumber,
                                               memberVoucher.VoucherName);
        }

        /// <summary>
        /// Reads visibility from a throwaway themed label, so a theme entry can switch a behaviour
        /// on or off without showing anything.
        /// </summary>
        private bool isVisible(String controlID)
        {
            var lbl = new CustomLabel(controlID, pageId);
            return lbl.IsVisible;
        }
        public bool IsHideStampUsed()
        {
            return isVisible("HideStampUsed");
        }

        /// <summary>
        /// Two-tap confirm at the cashier. The first tap turns the button red with a tap-again
        /// caption. The second tap uses the voucher at the configured default location code, or at
        /// the member's location code when the default is null or empty.
        /// </summary>
        private async void ButtonClicked_TapInFrontOfCashierToUse(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            if (!this.isTapInFrontFocus)
            {
                this.isTapInFrontFocus = true;
                btn.Text = new CustomLabel("TapAgainToCorfimLabel", pageId).Text;
                btn.BackgroundColor = Color.Red;
            }
            else
            {
                // The focus flag is cleared before the await, so a tap elsewhere on the page
                // during the call does not reset the caption again.
                this.isTapInFrontFocus = false;
                var marketid = App.Instance.appConfig.DefaultUtilizedLocationCode;
                if (App.Instance.appConfig.DefaultUtilizedLocationCode == null || App.Instance.appConfig.DefaultUtilizedLocationCode == "")
                {
                    marketid = App.Instance.AppSettings.MemberLocationCode;
                }
                var isSuccessful = await viewModel.UseVoucher(this.memberVoucher, marketid);
                if (isSuccessful)
                {
                    App.Instance.IsReloadVoucher = true;
                    remainingLabel.IsVisible = false;
                    memberVoucher.Status = VoucherStatus.USED.ToString();
                    btn.IsVisible = false;
                    // After a successful use the USED stamp appears unless the HideStampUsed
                    // setting is visible.
                    if (IsHideStampUsed())
                    {
                        imgUsedMarket.IsVisible = false;
                    }
                    else
                    {
                        imgUsedMarket.IsVisible = true;
                    }

                    // Same used-voucher display choice as in setupLayout, so the code or popup
                    // button now appears without reopening the page.
                    switch (App.Instance.appConfig.UsedVoucherDisplayVoucherNumberType)
                    {
                        case DisplayVoucherNumberType.NO_DISPLAY:
                            break;
                        case DisplayVoucherNumberType.BOTTOM:
                            createUI_QrOrBarCode_Bottom();
                            break;
                        case DisplayVoucherNumberType.SHOW_POPUP:
                            createUI_ShowPopup_Bottom();
                            break;
                    }
                }
                else
                {
                    // On failure the button keeps its place and returns to its normal caption and
                    // colour, ready for another two-tap attempt.
                    btn.Text = new CustomLabel("TapInFrontOfCashierToUseLabel", pageId).Text;
                    btn.BackgroundColor = buttonColor;
                }
            }


        }

        /// <summary>
        /// Greys and disables the button. Any exception while doing so is swallowed, so callers go
        /// on as if it succeeded.
        /// </summary>
        private void disableButton(Button btn)
        {
            try
            {
                btn.BackgroundColor = Color.Gray;
                btn.IsEnabled = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Redeems the voucher for points. Taps on a disabled button and taps without network
        /// connectivity return without calling the view model.
        /// </summary>
        private async void ButtonClicked_RedeemVoucher(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            if (!btn.IsEnabled) { return; }
            if (!WalletService.CheckNetworkConnectivity()) {
                return; }
            if (await viewModel.RedeemVoucher(memberVoucher))
            {
                App.Instance.IsReloadVoucher = true;
                remainingLabel.IsVisible = false;

                btn.BackgroundColor = Color.Gray;
                // After a successful redeem the handler is unsubscribed and the button disabled,
                // so the same button cannot redeem a second time.
                btn.Clicked -= ButtonClicked_RedeemVoucher;
                btn.IsEnabled = false;
                disableButton(btn);
            }
        }

        private async void ButtonClicked_TapToUse(object sender, EventArgs e)
        {
            await this.ShowScanQRScreen();
        }

        /// <summary>
        /// Checks camera permission before scanning. When it is denied, a popup offers to open the
        /// app settings and no scan page is pushed.
        /// </summary>
        private async Task ShowScanQRScreen()
        {
            bool isGrant = await WalletExtension.CheckPermission(Permission.Camera);
            if (!isGrant)
            {
                var nativePermissionDescriptionMsg = "\n";
                // In this branch isGrant is always false, so the message always ends with a line
                // break followed by the camera text.
                nativePermissionDescriptionMsg += (isGrant) ? "" : Message.Camera;
                ShowPopupMessage(Message.MustGrantPermissions + nativePermissionDescriptionMsg,
                                callbackOK: () =>
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                },
                                callbackCancel: () =>
                                {

                                }, OK: Message.OpenAppSettings, Cancel: Message.Cancel);
                return;
            }


            // Set before the push, so OnAppearing on the way back from the scan page knows to
            // process App.Instance.QrCodeData.
            scanQrCode = true;
            await App.Instance.MainPage.Navigation.PushAsync(new CustomScanPage());
        }

        /// <summary>
        /// 按下抓到QRCode之後的執行動作。
        /// </summary>
        /// <returns>The scan qr code.</returns>
        /// <param name="scanData">Scan data.</param>
        public async void CallbackScanQrCode(string scanData)
        {
            // Empty or null scan data is ignored, with no message shown.
            if(scanData == null || scanData.Equals(""))
            {
                return;
            }

            // The prefix check is case-insensitive, and 11 is the length of "tenantcode=".
            // "TENANTCODE=AB12" sends "AB12" with its original casing as the location for
            // UseVoucher.
            if (scanData.ToLower().StartsWith("tenantcode="))
            {
                var strLen = 11;
                var tenant = scanData.Substring(strLen);
                var isSuccessful = await viewModel.UseVoucher(this.memberVoucher, tenant);
                if (isSuccessful)
                {
                    App.Instance.IsReloadVoucher = true;
                    remainingLabel.IsVisible = false;
                    memberVoucher.Status = VoucherStatus.USED.ToString();

                    // btnTapToUse exists only when the merchant-QR button was built, so it is
                    // checked before being disabled.
                    if(btnTapToUse != null)
                    {
                        disableButton(btnTapToUse);
                    }
                }
            }
            else
            {
                // Any scan without the tenant code prefix is reported as an invalid QR code, and
                // the voucher is left untouched.
                viewModel.ShowPopupMessage(Message.Voucher_InvalidQrCode);
            }
        }

        /// <summary>
        /// Equal points are enough: 500 points against a cost of 500 returns true.
        /// </summary>
        private bool isEnoughPointsToRedeem()
        {
            if (Wallet.Models.AppSettings.Instance.UserPoints >= memberVoucher.CostValue)
            {
                return true;
            }

            return false;
        }


        public void ShowSuccessLayout()
        {
        }

        public void ShowErrorLayout(string msg)
        {
        }

        /// <summary>
        /// Shows a popup saying no more quantity is available. Confirming it asks for a voucher
        /// reload and leaves the page.
        /// </summary>
        public void DisplayNoMoreAvailableQuanlity()
        {
            ShowPopupMessage_V2(Message.NoMoreAvailableQuantityText, OnNoMoreAvailableQuantityConfirmed, null);
        }
        /// <summary>
        /// Sets the reload flag before going back, so the previous screen can see the change.
        /// </summary>
        private void OnNoMoreAvailableQuantityConfirmed()
        {
            App.Instance.IsReloadVoucher = true;
            OnBackButtonPressed();
        }
    }
}
