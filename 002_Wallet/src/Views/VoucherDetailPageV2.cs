/*
 * Shows one member voucher in full and runs the actions its status allows: redeem it for points,
 * show its code, scan a merchant QR code, or enter a merchant code. setupLayoutAsync is the entry
 * point. It fetches the member's point balance, stores the voucher, rebuilds the scrolling content
 * area and the fixed bottom bar, and picks one action button from the voucher's status and
 * UtilizationType. For vouchers in redeem status, a login prompt or a point total goes in the
 * header, and OnAppearing rebuilds these after a login. Pull-to-refresh updates only the balance
 * and what depends on it. The confirm, success, error, enter-code and scanner screens are built
 * into the inherited confirmLayout overlay, replacing whatever it held.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using FFImageLoading.Forms;
using Plugin.Permissions;
using Refractored.XamForms.PullToRefresh;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using XLabs;
using XLabs.Forms.Controls;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
namespace Wallet.Views
{
    /// <summary>
    /// The page registers itself as the IVoucherDetailView its VoucherDetailViewModel talks to,
    /// which GetMvvmView returns at the end of the class.
    /// </summary>
    public class VoucherDetailPageV2 : HeaderBasePage<IVoucherDetailView, VoucherDetailViewModel>, IVoucherDetailView
    {
        /// <summary>
        /// Set to true once the camera permission check passes and the scanner overlay is about to
        /// be built.
        /// </summary>
        protected bool scanQrCode = false;
        /// <summary>
        /// Passed with nearly every CustomLabel and CustomButton key in this class, so this page
        /// reads its texts and styles under the "VoucherDetailPage" id.
        /// </summary>
        protected override string pageId
        {
            get
            {
                return "VoucherDetailPage";
            }
        }
        /// <summary>
        /// Stays null until setupLayoutAsync assigns it. The is... status helpers guard against
        /// null with ?. and fall back to false, but most builders dereference it directly and so
        /// need setupLayoutAsync to have run first.
        /// </summary>
        MemberVoucher memberVoucher = null;
        StackLayout layout;
        Color textHighLightColor;
        Color buttonColor;
        CustomButton btnTapInFront;
        CustomImage imgUsedMarket;
        CustomButton btnTapToUse;
        CustomStackLayout layoutBottom;
        ZXingScannerView zxing;
        ZXingDefaultOverlay overlay;
        bool isTapInFrontFocus = false;
        /// <summary>
        /// Kept as a field so ReloadDataAsync can clear IsRefreshing, and so setupLayoutAsync can
        /// switch pulling off for vouchers that are not in redeem status.
        /// </summary>
        PullToRefreshLayout pullToRefreshLayout;
        CustomLabel lbPoint;
        CustomLabel lbTier;
        CustomLabel costLb;
        CustomLabel expireLb;
        /// <summary>
        /// Whatever currently sits in the centre of the header bar: the login prompt or the point
        /// total. BuildLoginText and BuildPointLayout remove the old one before adding their own,
        /// so only one is shown at a time.
        /// </summary>
        CustomStackLayout headerLayout;
        /// <summary>
        /// Set just before the login page is shown. OnAppearing reads it once, on return, to
        /// rebuild the redeem header and bottom bar, and then clears it.
        /// </summary>
        private bool IsLoginPagePushed;
        /// <summary>
        /// Horizontal margin of the content stack. createVoucherImage also subtracts it twice from
        /// the page width. For example, 375 wide leaves 335 for the image.
        /// </summary>
        int marginVal = 20;
        /// <summary>
        /// Starts at -1, so the first real balance, including 0, always differs from it and gets
        /// stored. It is compared with CostValue in isEnoughPointToRedeem and
        /// CreateVoucherRedeemText.
        /// </summary>
        double myPoint = -1;
        /// <summary>
        /// The action button of the enter-code screen. DisableLogInButton and EnableLogInButton
        /// restyle it, and its TabIndex doubles as the enabled flag that the click handler reads.
        /// </summary>
        CustomButton signInButton;
        /// <summary>
        /// lbLoginBtn is the visible caption drawn over signInButton. lbTempLoginBtn is never added
        /// to the screen and only supplies the themed TextColor and DeselectedTextColor for the two
        /// button states.
        /// </summary>
        CustomLabel lbTempLoginBtn, lbLoginBtn;
        /// <summary>
        /// The two acknowledgement checkboxes of the enter-code screen. CheckChanged enables the
        /// button only when both are ticked.
        /// </summary>
        CustomCheckBoxView_v3 cbx1_View, cbx2_View;
        /// <summary>
        /// Step marker for the enter-code button. False means the next tap opens the code form, and
        /// true means the next tap submits the entered code.
        /// </summary>
        bool isConfirmLayoutShowed = false;

        /// <summary>
        /// setupLayoutAsync and the is... helpers compare these against the lowercased
        /// UtilizationType, so any capitalisation of "EnterCode" and the other types matches.
        /// </summary>
        string Text_ScanMerchantQRCode = "scanmerchantqrcode";
        string Text_TapToUtilize = "taptoutilize";
        string Text_ShowQR = "showqr";
        string Text_ShowEnterCode = "entercode";

        /// <summary>
        /// Replaced by a new entry each time the code form is built. The submit branch reads its
        /// Text as the merchant code.
        /// </summary>
        CustomEntryEx codeEntry;
        Grid grid;

        protected override bool ShouldShowMenuButton() => false;

        /// <summary>
        /// Returning true tells Xamarin.Forms the press was handled, so the default pop never runs
        /// and the app goes to the redemption page instead. The view model's IsPressingBackBtn
        /// check makes repeated presses do nothing once one navigation has started.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (viewModel.IsPressingBackBtn())
            {
                return true;
            }

            // Marks the press in the view model before navigating, which makes the guard above
            // catch a second press that arrives during navigation.
            viewModel.OnPressingBackBtn();

            App.Instance.goToRedeemptionPage();
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Only acts when the page comes back after one of its own login prompts pushed the login
        /// page, and only for vouchers in redeem status.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The login result decides the state: a successful login rebuilds with the cached
            // balance, header points and a redeem button, while a failed or cancelled login shows
            // the login prompts again.
            if (IsLoginPagePushed && isRedeem())
            {
                if (App.Instance.IsLoginSuccess)
                {
                    UpdateMyPoint();
                    BuildPointLayout();
                    BuildRedempVoucherBottom();
                }
                else
                {
                    BuildLoginText();
                    BuildLoginToRedeem();
                }
            }
            // Cleared on every appearance, so later returns from other pages do not rebuild the
            // header.
            IsLoginPagePushed = false;
        }

        /// <summary>
        /// Takes the balance from the in-memory "UserInfo" cache instead of the network and copies
        /// it into myPoint and App.Instance.MyPoint.
        /// </summary>
        void UpdateMyPoint()
        {
            MemberInfoResponse userInfo = null;
            userInfo = (MemberInfoResponse)Wallet.Helpers.WalletExtension.GetMemCachedDataFromKey("UserInfo");
            // Any missing link in the chain (no cache entry, no summary, no account summary) gives
            // a balance of 0.
            var point = userInfo?.MembershipSummary?.AccountSummary?.balance ?? 0;
            if (myPoint != point)
            {
                myPoint = point;
            }
            App.Instance.MyPoint = myPoint;
        }

        /// <summary>
        /// Pull-to-refresh handler. It fetches the balance again and, when the balance changed,
        /// updates the header points, the cost colour and the bottom bar, while leaving the rest of
        /// the page alone.
        /// </summary>
        private async Task ReloadDataAsync()
        {
            // With no network the spinner is stopped at once, because the final reset below is
            // never reached on this path.
            if (!WalletService.CheckNetworkConnectivity())
            {
                pullToRefreshLayout.IsRefreshing = false;
                return;
            }

            try
            {
                // data.MembershipSummary is used without a null check. If it throws, the catch
                // below reports the error and the spinner is still stopped.
                GetMembershipSummaryResponse data = await WalletService.GetMemberPoints();
                if (data != null)
                {
                    var balance = data.MembershipSummary.AccountSummary.balance;
                    var tierCode = data.MembershipSummary?.Tier ?? null;

                    // Nothing is rebuilt when the balance is unchanged. For example, refreshing
                    // while 800 points are already shown leaves the screen as it is.
                    if (myPoint != balance)
                    {
                        myPoint = balance;

                        lbPoint.Text = CommonUtils.ConvertNumber(balance) + " " + Message.PointType_Label;
                        UpdateRedemptionVoucherCostTextColor();
                        // Runs after the colour update so the bottom bar chooses between the
                        // shortfall text and the redeem button using the new myPoint.
                        BuildRedempVoucherBottom();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are copied into the app's shared exception report model and sent. They
                // are not shown to the user.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }

            // Reached both after success and after a caught exception, so the spinner always stops
            // unless the offline return above was taken.
            pullToRefreshLayout.IsRefreshing = false;
        }

        /// <summary>
        /// Builds the shell once: contentContainer holds the pull-to-refresh layout, which wraps a
        /// ScrollView around the layout stack, and layoutBottom is added after it. setupLayoutAsync
        /// fills both containers later.
        /// </summary>
        protected override void BuildContentContainer()
        {
            ShouldShowTabBar = false;

            base.BuildContentContainer();

            headerBarLayout.imgIconApp.IsVisible = false;

            // Clears the reload flag on entry. The use and no-quantity paths below set it back to
            // true when the voucher list needs reloading.
            App.Instance.IsReloadVoucher = false;

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            // Create content
            layout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(marginVal, 0, marginVal, 0),
                Padding = new Thickness(0, 20, 0, 40),
                Spacing = 15
            };

            // Only the voucher details scroll. layoutBottom is a sibling of the pull-to-refresh
            // layout, so the action bar stays in place.
            var scrollLayout = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollLayout.Content = layout;
            layout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => {
                    if (isTapInFrontFocus)
                    {
                        isTapInFrontFocus = false;
                        btnTapInFront.Text = new CustomLabel("TapInFrontOfCashierToUseLabel", pageId).Text;
                        btnTapInFront.BackgroundColor = buttonColor;
                    }
                })
            });

            pullToRefreshLayout = new PullToRefreshLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = scrollLayout,
                RefreshColor = Color.FromHex("#c7c7c7"),
                IsPullToRefreshEnabled = true,
                BackgroundColor = Color.White
            };
            // Async command, so the refresh gesture is released while ReloadDataAsync awaits the
            // network.
            pullToRefreshLayout.RefreshCommand = new Command(async () => {
                await ReloadDataAsync();
            });
            contentContainer.Children.Add(pullToRefreshLayout);

            //======================Add Layout Label Bottom=========================
            layoutBottom = new CustomStackLayout(null)
            {
                BackgroundColor = Color.FromHex("#f7f7f7"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(10, 10),
            };
            // Added after the pull-to-refresh layout, so it comes below the scrolling content in
            // contentContainer.
            contentContainer.Children.Add(layoutBottom);
        }

        /// <summary>
        /// Compares the cached balance with the voucher cost. For example, 320 points against a
        /// cost of 500 is false, and 500 against 500 is true. While myPoint is still -1, even a
        /// free voucher reports false.
        /// </summary>
        public bool isEnoughPointToRedeem()
        {
            return myPoint >= memberVoucher.CostValue;
        }

        /// <summary>
        /// Main entry point: it tracks the view, loads the balance, stores the voucher and rebuilds
        /// every section. Each call clears both containers first, so calling it again replaces the
        /// content instead of adding to it.
        /// </summary>
        public async Task setupLayoutAsync(MemberVoucher _memberVoucher)
        {
            try
            {
                // Builds the tracking label from the parameter, because memberVoucher is not
                // assigned yet at this point.
                TrackingManager.GetInstance().Access_RewardItemInfo(_memberVoucher.VoucherName + "(" + _memberVoucher.VoucherCode + ")");
                GetMembershipSummaryResponse data = await WalletService.GetMemberPoints();
                if (data != null)
                {
                    var balance = data.MembershipSummary.AccountSummary.balance;
                    // A fetched balance different from myPoint is stored. When it equals myPoint,
                    // the method returns before memberVoucher is set and before anything is built.
                    // Because myPoint starts at -1, the first call always goes on.
                    if (myPoint != balance)
                    {
                        myPoint = balance;
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }

            // The voucher is stored only here, after the balance step, so every builder below
            // reads this value.
            memberVoucher = _memberVoucher;

            // Borrows the header bar's background as the highlight colour.
            textHighLightColor = headerBarLayout.BackgroundColor;

            MyAnalyticsManager.TrackingPageWithData(pageId, memberVoucher.VoucherCode);

            // Creates a button only to read the background colour themed for "TapInFrontBtn". The
            // button itself is never added to a layout.
            var tapInFrontBtn = new CustomButton("TapInFrontBtn", pageId);
            buttonColor = tapInFrontBtn.BackgroundColor;

            // Both containers are cleared so a second call does not stack a second copy of every
            // section.
            layout.Children.Clear();
            layoutBottom.Children.Clear();

            // Fixed section order: image, then issuer block (dates, name, cost), then description.
            createVoucherImage();
            createLayoutIssuer();
            createLayoutDescription();
            // Available-at and terms sections appear only for active vouchers and for rewards
            // still in redeem status. Used and expired vouchers skip them.
            if (memberVoucher.isActiveStatus() || memberVoucher.isRedeemStatus())
            {
                createLayoutAvailableAt();
                createLayoutTermAndCondition();
            }

            // An active voucher gets exactly one action button, chosen by UtilizationType:
            // "entercode" opens the merchant-code form, "scanmerchantqrcode" opens the camera
            // scanner, and any other value shows the voucher's own QR code or barcode.
            if (memberVoucher.isActiveStatus())
            {
                if (isShowEnterCode())
                {
                    createButton_EnterCode();
                }
                else if (isScanMerchantQRCode())
                {
                    createButton_TapToUse();
                }
                else
                {
                    createButton_ScanToUse_NEW();
                }
            }
            else if (memberVoucher.isUsedStatus() || memberVoucher.isExpiredStatus())
            {
                // Used and expired vouchers have no action, so the bar is hidden completely.
                layoutBottom.IsVisible = false;
            }

            // For redeem status the header and bottom bar depend on login state. For other
            // statuses pulling is turned off, because ReloadDataAsync only updates the redeem
            // elements.
            if (isRedeem())
            {
                if (App.Instance.IsLoginSuccess)
                {
                    BuildPointLayout();
                    BuildRedempVoucherBottom();
                }
                else
                {
                    BuildLoginText();
                    BuildLoginToRedeem();
                }
            }
            else
            {
                pullToRefreshLayout.IsPullToRefreshEnabled = false;
            }

            // The header's menu slot acts as a back button here, with the same double-press guard
            // and destination as OnBackButtonPressed.
            headerBarLayout.MenuButtonClickedHandler = (s, e) => {
                if(viewModel.IsPressingBackBtn()){
                    return;
                }

                viewModel.OnPressingBackBtn();

                App.Instance.goToRedeemptionPage();
            };
        }

        private bool isShowQR()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ShowQR) ?? false;
        }

        /// <summary>
        /// Lowercases UtilizationType and compares it with "entercode". It gives false when no
        /// voucher is set.
        /// </summary>
        private bool isShowEnterCode()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ShowEnterCode) ?? false;
        }

        /// <summary>
        /// Rebuilds the redeem bar from myPoint. With too few points it shows the shortfall text,
        /// and with enough it shows the redeem button. It clears the bar first, so calling it again
        /// after a refresh does not add a second control.
        /// </summary>
        void BuildRedempVoucherBottom()
        {
            layoutBottom.Children.Clear();
            if (!isEnoughPointToRedeem())
            {
                CreateVoucherRedeemText();
            }
            else
            {
                createButton_Redeem();
            }
        }

        /// <summary>
        /// Replaces the bottom bar with one button that opens the login page. The button uses the
        /// redeem button's style but has its own text.
        /// </summary>
        void BuildLoginToRedeem()
        {
            layoutBottom.Children.Clear();

            CustomButton btnLogin = new CustomButton("RedemptBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btnLogin.Clicked += (s, e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    // The flag is set before the login page opens, so OnAppearing knows to rebuild
                    // once the user comes back.
                    IsLoginPagePushed = true;
                    App.Instance.ShowLogin(true);
                });
            };
            var loginLb = new CustomLabel("LoginToRedeem_Text", pageId);
            // Falls back to "LOGIN TO REDEEM" when no text is configured for "LoginToRedeem_Text".
            // A configured text is uppercased as well.
            string loginText = string.IsNullOrEmpty(loginLb.Text) ? "Login To Redeem".ToUpper() : loginLb.Text.ToUpper();
            btnLogin.Text = loginText;
            layoutBottom.Children.Add(btnLogin);
        }

        /// <summary>
        /// Builds the redeem confirmation dialog and passes it to CreateConfirmLayout. The wording
        /// depends on whether the voucher costs points.
        /// </summary>
        void ShowConfirmLayout()
        {
            CustomLabel titleLb = new CustomLabel("ConfirmTitle", pageId);
            CustomLabel confirmLb = new CustomLabel("ConfirmText", pageId);
            CustomLabel cancelLb = new CustomLabel("CancelText", pageId);

            CustomLabel freeConfirmContentLb = new CustomLabel("FreeConfirmContent", pageId);
            CustomLabel paidConfirmContentLb = new CustomLabel("PaidConfirmContent", pageId);

            var freeConfirmFormat = string.IsNullOrEmpty(freeConfirmContentLb.Text) ? "Add reward to My Wallet?" : freeConfirmContentLb.Text;
            // The paid wording takes a configured format with {0}, filled with
            // ConvertNumber(CostValue). For example, a cost of 1500 puts ConvertNumber(1500) where
            // {0} stands. With no configured text, a default sentence is built around the same
            // number.
            var paidConfirmFormat = string.IsNullOrEmpty(paidConfirmContentLb.Text) ? "Redeem reward for " + CommonUtils.ConvertNumber(memberVoucher.CostValue) + " " + Message.PointType_Label + "?" : string.Format(paidConfirmContentLb.Text, CommonUtils.ConvertNumber(memberVoucher.CostValue));

            // Title, confirm and cancel texts fall back to uppercase defaults when their keys
            // carry no text. Content uses the paid wording only when CostValue is above 0.
            var da = new ConfirmModel()
            {
                Title = string.IsNullOrEmpty(titleLb.Text) ? "CONFIRMATION" : titleLb.Text.ToUpper(),
                Content = (memberVoucher.CostValue > 0) ? paidConfirmFormat : freeConfirmFormat,
                ConfirmText = string.IsNullOrEmpty(confirmLb.Text) ? "CONFIRM" : confirmLb.Text.ToUpper(),
                CancelText = string.IsNullOrEmpty(cancelLb.Text) ? "CANCEL" : cancelLb.Text.ToUpper(),
            };
            // With no network, confirming does nothing and no message is shown.
            da.ConfirmAction += async (obj) => {
                if (!WalletService.CheckNetworkConnectivity())
                {
                    return;
                }
                // Vouchers that are not auto-utilized go through RedeemVoucherV2, and only a true
                // result hides the loading screen from here. Auto-utilized ones go through
                // AutoUtilizedVoucher, and that result is handled by the view model.
                if (!memberVoucher.IsAutoUtilized())
                {
                    var res = (await viewModel.RedeemVoucherV2(memberVoucher));
                    if (res)
                    {
                        ShowLoadingScreen(false);
                    }
                }
                else
                {
                    await viewModel.AutoUtilizedVoucher(memberVoucher);
                }
            };
            da.CancelAction += (obj) => {
                
            };
            CreateConfirmLayout(da);
        }

        /// <summary>
        /// Puts a tappable "log in" prompt in the centre of the header bar, in place of any earlier
        /// header item.
        /// </summary>
        void BuildLoginText()
        {
            var headerAbsoluteBarLayout = headerBarLayout.getLayout();
            // Removes the previous header item, so switching between the login prompt and the
            // point total never leaves both in the header.
            if (headerLayout != null)
            {
                headerAbsoluteBarLayout.Children.Remove(headerLayout);
                headerLayout = null;
            }
            headerLayout = new CustomStackLayout()
            {
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            // Centred both ways, with its width sized to content and its height set to the full
            // height of the header bar.
            headerAbsoluteBarLayout.Children.Add(headerLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 1),
                                        AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);
            var loginHeaderTextLb = new CustomLabel("LoginHeader_Text", pageId)
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                FontFamily = Wallet.Helpers.WalletExtension.DeviceFontFamilyValue("FuturaPTDemi")
            };
            headerLayout.Children.Add(loginHeaderTextLb);
            TapGestureRecognizer loginTapGesture = new TapGestureRecognizer();
            // Tapping the prompt sets IsLoginPagePushed and shows the login page, the same as the
            // bottom login button.
            loginTapGesture.Tapped += (s, e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    IsLoginPagePushed = true;
                    App.Instance.ShowLogin(true);
                });
            };
            loginHeaderTextLb.GestureRecognizers.Add(loginTapGesture);
            // A default sentence is used only when no text is configured for "LoginHeader_Text".
            if (string.IsNullOrEmpty(loginHeaderTextLb.Text))
            {
                loginHeaderTextLb.Text = "Login to start redeeming your rewards";
            }
        }

        /// <summary>
        /// Shows the label for "YouHave_Text" above the member's balance in the header, using the
        /// cached "UserInfo" balance. The labels are created once and kept in lbTier and lbPoint.
        /// </summary>
        void BuildPointLayout()
        {
            var headerAbsoluteBarLayout = headerBarLayout.getLayout();
            if (headerLayout != null)
            {
                headerAbsoluteBarLayout.Children.Remove(headerLayout);
                headerLayout = null;
            }

            MemberInfoResponse userInfo = null;
            // Reads the same cache as UpdateMyPoint, and a missing chain again gives 0.
            userInfo = (MemberInfoResponse)Wallet.Helpers.WalletExtension.GetMemCachedDataFromKey("UserInfo");
            double? point = userInfo?.MembershipSummary?.AccountSummary?.balance ?? 0;
            var tierCode = userInfo?.MembershipSummary?.Tier ?? null;
            if (!point.HasValue)
            {
                point = 0;
            }
            // When lbPoint already exists, only its text is rewritten and the method returns
            // without building new labels.
            if (lbPoint != null)
            {
                lbPoint.Text = point.ToString() + " " + Message.PointType_Label;
                return;
            }
            // The header item is placed like the login prompt, so the two can replace each other.
            headerLayout = new CustomStackLayout()
            {
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            headerAbsoluteBarLayout.Children.Add(headerLayout, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 1),
                                        AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional
             );
            lbTier = new CustomLabel("YouHave_Text", pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontFamily = Wallet.Helpers.WalletExtension.DeviceFontFamilyValue("Futura Book"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV2("#323232")),
            };
            headerLayout.Children.Add(lbTier);
            lbPoint = new CustomLabel("PointOnHeader", pageId)
            {
                FontSize = 17,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.6),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV2("#0f3a61")),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            headerLayout.Children.Add(lbPoint);
            // A configured "PointOnHeader" text is used as a format with {0} for the converted
            // balance and then uppercased. Without one, the text is the converted number followed
            // by the point type label.
            if (string.IsNullOrEmpty(lbPoint.Text))
            {
                lbPoint.Text = CommonUtils.ConvertNumber(point) + " " + Message.PointType_Label;
            }
            else
            {
                lbPoint.Text = string.Format(lbPoint.Text, CommonUtils.ConvertNumber(point)).ToUpper();
            }
        }

        /// <summary>
        /// Public hook for the view model. It shows the redeem success screen.
        /// </summary>
        public void ShowSuccessLayout()
        {
            CreateSuccessLayout();
        }

        /// <summary>
        /// Shows msg in the shared confirm overlay with a single "back" button. The title stays
        /// empty unless "ErrorTitle" has text.
        /// </summary>
        public void ShowErrorLayout(string msg)
        {
            var titleLb = new CustomLabel("ErrorTitle", pageId);
            var cancelLb = new CustomLabel("BackToRewardText", pageId);
            var da = new ConfirmModel()
            {
                Title = string.IsNullOrEmpty(titleLb.Text) ? "" : titleLb.Text.ToUpper(),
                Content = msg,
                ConfirmText = string.IsNullOrEmpty(cancelLb.Text) ? "BACK TO REWARD DETAILS" : cancelLb.Text.ToUpper(),
            };
            CreateConfirmLayout(da);
        }

        /// <summary>
        /// Fills the overlay with the redeem success screen: a check icon, a title, a sentence
        /// naming the voucher, and two navigation buttons.
        /// </summary>
        protected void CreateSuccessLayout()
        {
            // The overlay is shared with the confirm, error, enter-code and scanner screens, so it
            // is cleared before each use.
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;

            var layout = new StackLayout();
            layout.BackgroundColor = Color.White;
            layout.Padding = new Thickness(16, 0);
            layout.VerticalOptions = LayoutOptions.CenterAndExpand;
            layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            layout.Spacing = 0;

            // AbsoluteLayoutFlags.All makes the 0.5, 0.5, 1, 1 rectangle proportional, so the
            // panel is centred and covers the whole overlay.
            confirmLayout.Children.Add(layout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);
            
            // The theme name is matched exactly and case-sensitively. Only "dalviLix" gets the
            // cream background, set on both the panel and the overlay so the two match.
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

            CachedImage check = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("check_transparent.png"),
                WidthRequest = 65,
                HeightRequest = 65,
                Margin = new Thickness(0, 0, 0, 32)
            };

            layout.Children.Add(check);
            var successLb = new CustomLabel("SuccessTitle", pageId);
            var successTitleLn = new CustomLabel
            {
                Text = string.IsNullOrEmpty(successLb.Text) ? Message.Success : successLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 28,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.63),
            };
            layout.Children.Add(successTitleLn);
            var successContentLb = new CustomLabel("SuccessContent", pageId);
            // The text for "SuccessContent", or the default sentence, is a format whose {0}
            // becomes VoucherName.
            string successContentFormat = string.IsNullOrEmpty(successContentLb.Text) ? "You have successfully added {0} reward to your wallet." : successContentLb.Text;

            var successContentLn = new CustomLabel
            {
                Text = string.Format(successContentFormat, memberVoucher.VoucherName),
                TextColor = Color.FromHex("#323232"),
                FontSize = 17,
                FontFamily = Wallet.Helpers.WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 48),
            };
            layout.Children.Add(successContentLn);

            var seeMoreLb = new CustomLabel("SeeMoreRewardText", pageId);
            // The button reads the "SignInButton" style registered under "LoginPage", so it looks
            // like the login page's main button.
            var signInButton = new CustomButton("SignInButton", "LoginPage")
            {
                Text = string.IsNullOrEmpty(seeMoreLb.Text) ? "See more rewards".ToUpper() : seeMoreLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            layout.Children.Add(signInButton);
            // Refreshes user info first and only then opens the redemption catalogue.
            signInButton.Clicked += async (object s, EventArgs e) => { 
                await TapManager.GetInstance().AllowOneAsync(async () => {
                    await PreloadUserInfo();
                    App.Instance.ShowRedemtionCataloguePage();
                });
            };

            var viewMyRewardLb = new CustomLabel("ViewWalletText", pageId);
            var signInTempButton = new CustomButton("SignInButton", "LoginPage")
            {
                Margin = new Thickness(0,10,0,0),
                Text = string.IsNullOrEmpty(viewMyRewardLb.Text) ? "View wallet →".ToUpper() : viewMyRewardLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                BackgroundColor = Color.Transparent
            };
            layout.Children.Add(signInTempButton);
            // Pops the detail navigation to its root, without awaiting it, and then opens the
            // voucher list menu entry.
            signInTempButton.Clicked += (s, e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                     App.Instance.MainContentPage.Detail.Navigation.PopToRootAsync(true);
                     App.Instance.OpenMenuOfType<VoucherListPage>();
                });
            };
        }

        /// <summary>
        /// Success screen after a code entry or QR scan. Unlike CreateSuccessLayout, it shows a
        /// fixed sentence with no voucher-name placeholder and has one button to the voucher list.
        /// </summary>
        protected void CreateSuccessLayoutWithEnterCode()
        {
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;

            var layout = new StackLayout();
            layout.BackgroundColor = Color.White;
            layout.Padding = new Thickness(16, 0);
            layout.VerticalOptions = LayoutOptions.CenterAndExpand;
            layout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            layout.Spacing = 0;

            confirmLayout.Children.Add(layout, new Rectangle(0.5, 0.5, 1, 1), AbsoluteLayoutFlags.All);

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

            CachedImage check = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("check_transparent.png"),
                WidthRequest = 65,
                HeightRequest = 65,
                Margin = new Thickness(0, 0, 0, 32)
            };

            layout.Children.Add(check);
            var successLb = new CustomLabel("SuccessTitle", pageId);
            var successTitleLn = new CustomLabel
            {
                Text = string.IsNullOrEmpty(successLb.Text) ? Message.Success : successLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 28,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(2.63),
            };
            layout.Children.Add(successTitleLn);
            var successContentLb = new CustomLabel("EnterCode_SuccessContent", pageId);
            // Falls back to the text for "YouHaveSuccessfullyUtilizedTheVoucherLabel" when
            // "EnterCode_SuccessContent" has none.
            string successContentFormat = string.IsNullOrEmpty(successContentLb.Text) ? new CustomLabel("YouHaveSuccessfullyUtilizedTheVoucherLabel", pageId).Text : successContentLb.Text;

            var successContentLn = new CustomLabel
            {
                Text = successContentFormat,
                TextColor = Color.FromHex("#323232"),
                FontSize = 17,
                FontFamily = Wallet.Helpers.WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 48),
            };
            layout.Children.Add(successContentLn);

            var viewMyRewardLb = new CustomLabel("ViewMyRewardText", pageId);
            var signInButton = new CustomButton("SignInButton", "LoginPage")
            {
                Text = string.IsNullOrEmpty(viewMyRewardLb.Text) ? "View my rewards".ToUpper() : viewMyRewardLb.Text.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            layout.Children.Add(signInButton);
            // Here the pop to root is awaited before the voucher list opens.
            signInButton.Clicked += async (object s, EventArgs e) => {
                await TapManager.GetInstance().AllowOneAsync(async () => {
                    await App.Instance.MainContentPage.Detail.Navigation.PopToRootAsync(true);
                    App.Instance.OpenMenuOfType<VoucherListPage>();
                });
            };
        }
        
        /// <summary>
        /// Builds the two-step enter-code screen. First the voucher summary is shown with two
        /// checkboxes that must both be ticked. The first tap on the button swaps the body for a
        /// code entry, and the second tap sends the code through viewModel.UseVoucher.
        /// </summary>
        protected void CreateEnterCodeAcceptLayout()
        {
            // Reset so each time the screen opens, the first tap counts as step one.
            isConfirmLayoutShowed = false;
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;

            var layout = new StackLayout();
            layout.BackgroundColor = Color.White;
            layout.Padding = new Thickness(0, 0);
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Spacing = 0;

            // The y of 0 anchors the full-size panel to the top of the overlay, and the layout
            // stretches to fill it.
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

            //===============================================Header
            var headerLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
            };

            layout.Children.Add(headerLayout);
            // Only iOS gets 25 extra units of top padding in the header row.
            if (Device.RuntimePlatform == "iOS")
            {
                headerLayout.Padding = new Thickness(0, 25, 0, 0);
            }
            var closeIcon = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("close_btn.png"),
                WidthRequest = 25,
                HeightRequest = 25,
            };
            // Only Y is proportional here, so the icon sits 20 units from the left and is centred
            // vertically.
            headerLayout.Children.Add(closeIcon, new Rectangle(20, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.YProportional);

            TapGestureRecognizer closeTapGesture = new TapGestureRecognizer();
            // Closes the overlay through the inherited AnimationHideConfirmLayout with a value of
            // 150. Nothing is sent.
            closeTapGesture.Tapped += (s, e) => {
                AnimationHideConfirmLayout(layout, 150);
            };
            closeIcon.GestureRecognizers.Add(closeTapGesture);
            var titleLb = new CustomLabel("UtilizeVoucherLabel", pageId)
            {
                FontSize = 22,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            
            headerLayout.Children.Add(titleLb, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            
            var lineHeader = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2,
            };
            layout.Children.Add(lineHeader);
            
            //===============================================Body
            var bodyLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing=20,
                Margin = new Thickness(20, 20),
            };
            layout.Children.Add(bodyLayout);
            
            var lbTitleEnterCode = new CustomLabel("EnterCode_TitleText", pageId)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 20,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8,
            };
            bodyLayout.Children.Add(lbTitleEnterCode);

            var boxLine = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1
            };
            bodyLayout.Children.Add(boxLine);

            // The three summary lines show the voucher name, "Voucher Code: " followed by
            // RefNumber, and the expiry text from caculateDayLeft_V2 with the "dd MMMM yyyy"
            // pattern.
            var lbVoucherName = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = memberVoucher.VoucherName ?? "",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 20,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8,
            };
            bodyLayout.Children.Add(lbVoucherName);

            var lbReduceNameRef = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = "Voucher Code: " + memberVoucher.RefNumber,
                FontSize = 16,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8,
            };
            bodyLayout.Children.Add(lbReduceNameRef);

            var lbExpDate = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = DateTimeExtension.caculateDayLeft_V2(memberVoucher.ExpiryDate, false, "dd MMMM yyyy"),
                FontSize = 16,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Opacity = 0.8,
            };
            bodyLayout.Children.Add(lbExpDate);
            
            //==================================Footer Layout
            var footerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10,
            };
            // EndAndExpand pushes the footer (checkboxes and button) to the bottom of the panel.
            layout.Children.Add(footerLayout);

            var boxLineTop = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2
            };
            footerLayout.Children.Add(boxLineTop);

            ///########Checkbox
            cbx1_View = new CustomCheckBoxView_v3("", "UtilizeVoucherCbx1_Text", pageId);
            cbx1_View.Margin = new Thickness(10, 10);
            footerLayout.Children.Add(cbx1_View);
            // Either checkbox change re-evaluates both through CheckChanged, so unticking one
            // disables the button again.
            cbx1_View.CheckBox.CheckedChanged += (s, e) => CheckChanged(); 
            
            var box_Line = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5,
                Margin = new Thickness(10, 0, 10, 0),
            };
            footerLayout.Children.Add(box_Line);

            cbx2_View = new CustomCheckBoxView_v3("", "UtilizeVoucherCbx2_Text", pageId);
            cbx2_View.Margin = new Thickness(10, 10);
            footerLayout.Children.Add(cbx2_View);
            cbx2_View.CheckBox.CheckedChanged += (s, e) => CheckChanged();
            
            var box_Line2 = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 0.5,
                Margin = new Thickness(10, 0, 10, 0),
            };
            footerLayout.Children.Add(box_Line2);
            
            //=================================LoginButton
            AbsoluteLayout loginBtnLayout = new AbsoluteLayout()
            {
                Margin = new Thickness(10, 10, 10, 20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 46
            };
            footerLayout.Children.Add(loginBtnLayout);

            // The button is restyled instead of disabled. DisableLogInButton sets TabIndex to -1,
            // and the handler below ignores taps while it is -1.
            signInButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            signInButton.Clicked += async (object s, EventArgs e) => {
                await TapManager.GetInstance().AllowOneAsync(async () => {
                    // Taps while disabled do nothing. This is what makes the checkboxes, and later
                    // a non-empty code, required.
                    if (signInButton.TabIndex == -1)
                    {
                        return;
                    }
                    // Step one only sets the marker. Step two clears it, closes the overlay, reads
                    // codeEntry and calls UseVoucher. On success it sets the list reload flag,
                    // marks the voucher USED locally and shows the enter-code success screen.
                    if (!isConfirmLayoutShowed)
                    {
                        isConfirmLayoutShowed = true;
                    }
                    else
                    {
                        isConfirmLayoutShowed = false;
                        AnimationHideConfirmLayout(layout, 150);
                        var code = codeEntry.Text;

                        if (await viewModel.UseVoucher(memberVoucher, code))
                        {
                            App.Instance.IsReloadVoucher = true;
                            memberVoucher.Status = VoucherStatus.USED.ToString();
                            CreateSuccessLayoutWithEnterCode();
                        }
                    }

                    // The statements from here build the code form: a new title, an empty body,
                    // the footer removed, a "Confirm_Text" caption, and the button disabled until
                    // a code is typed.
                    var merchantCodeLb = new CustomLabel("MerchantVerificationCodeLabel", pageId);
                    titleLb.Text = merchantCodeLb.Text;
                    bodyLayout.Children.Clear();
                    layout.Children.Remove(footerLayout);
                    var confirmTextLb = new CustomLabel("Confirm_Text", pageId);
                    lbLoginBtn.Text = confirmTextLb.Text;
                    DisableLogInButton();

                    View entryView;
                    // Creates a new codeEntry through the out parameter. The field then points at
                    // this entry.
                    var entryLayout = UserEntryCell.BuildEntryLayout_NoConfgi(out codeEntry, out entryView, "Code", "Code", true, pageId, Keyboard.Default, false, null, false, true, false);
                    bodyLayout.Children.Add(entryLayout);
                    bodyLayout.VerticalOptions = LayoutOptions.CenterAndExpand;

                    // Assumes the first child of the entry layout is its title label, and restyles
                    // it to match the rest of the body.
                    var entryTitleLb = (CustomLabel)entryLayout.Children.ElementAt(0);
                    if (entryTitleLb != null)
                    {
                        entryTitleLb.FontSize = 20;
                        entryTitleLb.FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi");
                        entryTitleLb.Opacity = 0.8;
                    }
                    // The maximum length comes from the "EnterCode_MaxLength" text. If it is not a
                    // valid integer, including an empty text, int.Parse throws and the length
                    // falls back to 6.
                    try
                    {
                        var maxLengthLb = new CustomLabel("EnterCode_MaxLength", pageId);
                        codeEntry.MaxLength = int.Parse(maxLengthLb.Text);
                    }
                    catch (Exception)
                    {
                        codeEntry.MaxLength = 6;
                    }
                    // Any non-empty code enables the button, and clearing the field disables it
                    // again.
                    codeEntry.TextChanged += (s1, e1) => {
                        if (!codeEntry.Text.IsNullOrEmpty())
                        {
                            EnableLogInButton();
                        }
                        else
                        {
                            DisableLogInButton();
                        }
                    };
                    // Places the button row under the entry.
                    bodyLayout.Children.Add(loginBtnLayout);
                });
            };
            loginBtnLayout.Children.Add(signInButton, new Rectangle(0.5, 0.5, 1, 46),
                                         AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            // The button carries no text of its own. lbLoginBtn, drawn over it, shows the
            // "EnterCodeBtn_label" text, so its colour can follow the enabled state.
            var lbText = new CustomLabel("EnterCodeBtn_label", pageId);
            var text = lbText.Text;
            signInButton.Text = "";
            // Both labels load "LoginBtn_label" from "LoginPage". Only lbLoginBtn is shown, and
            // lbTempLoginBtn stays offscreen as the source of the two colours.
            lbTempLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage");
            lbLoginBtn = new CustomLabel("LoginBtn_label", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12,
                FontAttributes = FontAttributes.Bold,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            lbLoginBtn.Text = text;
            loginBtnLayout.Children.Add(lbLoginBtn, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 46),
                 AbsoluteLayoutFlags.PositionProportional);
            // Starts disabled, because no checkbox is ticked yet.
            DisableLogInButton();
        }
        
        /// <summary>
        /// Builds the camera screen: the same header shell as the enter-code screen, and a body
        /// with the ZXing scanner and a dimmed overlay that frames the scan area.
        /// </summary>
        protected void CreateScanQrCodeLayout()
        {
            isConfirmLayoutShowed = false;
            confirmLayout.Children.Clear();
            confirmLayout.IsVisible = true;
            confirmLayout.BackgroundColor = Color.White;
            
            var layout = new StackLayout();
            layout.BackgroundColor = Color.White;
            layout.Padding = new Thickness(0, 0);
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Spacing = 0;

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

            //===============================================Header
            var headerLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60,
            };

            layout.Children.Add(headerLayout);
            if (Device.RuntimePlatform == "iOS")
            {
                headerLayout.Padding = new Thickness(0, 25, 0, 0);
            }
            var closeIcon = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("close_btn.png"),
                WidthRequest = 25,
                HeightRequest = 25,
            };
            headerLayout.Children.Add(closeIcon, new Rectangle(20, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.YProportional);

            TapGestureRecognizer closeTapGesture = new TapGestureRecognizer();
            closeTapGesture.Tapped += (s, e) => {
                AnimationHideConfirmLayout(layout, 250);
            };
            closeIcon.GestureRecognizers.Add(closeTapGesture);
            var titleLb = new CustomLabel("ScanMerchantCodeLabel", pageId)
            {
                FontSize = 22,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            
            headerLayout.Children.Add(titleLb, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            
            var lineHeader = new BoxView
            {
                Color = Color.FromHex("#e0e0e0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2,
            };
            layout.Children.Add(lineHeader);
            
            //===============================================Body
            var bodyLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20
            };
            layout.Children.Add(bodyLayout);

            // The scanner options set the delay before the first frame is analysed, the delay
            // between analysed frames, and the delay between continuous scans.
            zxing = new ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView",
                Options = new ZXing.Mobile.MobileBarcodeScanningOptions
                {
                    InitialDelayBeforeAnalyzingFrames = 30,
                    DelayBetweenAnalyzingFrames = 50,
                    DelayBetweenContinuousScans = 50
                }
            };
            zxing.AutoFocus();
            // Each decoded code goes to OnScanResult.
            zxing.OnScanResult += OnScanResult;
            
            var topText = new CustomLabel("ScanQr_TopText", pageId);
            var bottomText = new CustomLabel("ScanQr_BottomText", pageId);
            overlay = new ZXingDefaultOverlay
            {
                TopText = topText.Text,
                BottomText = bottomText.Text,
                ShowFlashButton = true,
                AutomationId = "zxingDefaultOverlay",
            };
            overlay.FlashButtonClicked += (sender, e) => {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };

            // The scanner and the overlay share one grid cell. The overlay is added second, so it
            // is drawn on top of the camera preview.
            grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.Children.Add(zxing);
            
            Grid overlayGrid = createLayoutOverlay();

            grid.Children.Add(overlayGrid);
            bodyLayout.Children.Add(grid);

            // Scanning starts only after the view is in the layout tree.
            zxing.IsScanning = true;
        }

        public void OnScanResult(ZXing.Result result)
        {
            // The scan callback is marshalled to the main thread before the scanner state and the
            // UI are touched.
            Device.BeginInvokeOnMainThread(async() => {
                // Stop analysis until we navigate away so we don't keep reading barcodes
                zxing.IsAnalyzing = false;
                zxing.IsScanning = false;

                await CallbackScanQrCodeAsync(result.Text);
            });
        }

        /// <summary>
        /// A three-row overlay in star sizes 1.25 : 3 : 1.25. Of the 5.5 parts, the middle row gets
        /// about 55% and each dimmed text row about 23%.
        /// </summary>
        private Grid createLayoutOverlay()
        {
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing=0
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.25, GridUnitType.Star) });
            var headerText = new CustomLabel("ScanMerchantCode_HeaderContent", pageId);
            // Header and footer texts fall back to built-in English when their keys carry no text.
            AbsoluteLayout headerLayout = createLayoutText(string.IsNullOrEmpty(headerText.Text) ? "Ask the merchant for a QR code" : headerText.Text);
            grid.Children.Add(headerLayout, 0, 0);
            var footerContent = new CustomLabel("ScanMerchantCode_FooterContent", pageId);
            AbsoluteLayout footerLayout = createLayoutText(string.IsNullOrEmpty(footerContent.Text) ? "Place the QR code within the borders\nFocus on the code to scan" : footerContent.Text);
            grid.Children.Add(footerLayout, 0, 2);

            var middleLayout = createLayoutMiddle();
            grid.Children.Add(middleLayout, 0, 1);
            
            return grid;
        }

        /// <summary>
        /// A dimmed band: a black layer at 0.5 opacity and a centred white label, both filling the
        /// same AbsoluteLayout.
        /// </summary>
        private AbsoluteLayout createLayoutText(string text)
        {
            Label lb = new Label()
            {
                Text = text,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            var ab = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            StackLayout overlayLayout = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ab.Children.Add(overlayLayout, new Rectangle(0.5, 0.5, 1, 1),
                                    AbsoluteLayoutFlags.All);
            ab.Children.Add(lb, new Rectangle(0.5, 0.5, 1, 1),
                                  AbsoluteLayoutFlags.All);

            return ab;
        }

        /// <summary>
        /// Frames the clear middle row with four copies of one corner image, turned 0, 270, 90 and
        /// 180 degrees, at proportional x 0.2 or 0.8 and y 0.2 or 0.8, each 50 by 50 units.
        /// </summary>
        private AbsoluteLayout createLayoutMiddle()
        {
            AbsoluteLayout layout = new AbsoluteLayout();

            float overlayMargin = 0.2f;

            Image topLeftCorner = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
            };
            layout.Children.Add(topLeftCorner,
                                  new Rectangle(0.2, 0.0f + overlayMargin, 50, 50),
                                  AbsoluteLayoutFlags.PositionProportional);


            Image bottomLeftCorner = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 270
            };
            layout.Children.Add(bottomLeftCorner,
                                  new Rectangle(0.2, 1.0f - overlayMargin, 50, 50),
                                  AbsoluteLayoutFlags.PositionProportional);


            Image topRightCorner = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 90
            };
            layout.Children.Add(topRightCorner,
                                  new Rectangle(0.8, 0.0f + overlayMargin, 50, 50),
                                  AbsoluteLayoutFlags.PositionProportional);


            Image bottomRightCorner = new Image()
            {
                Source = ThemeHelper.ImageResourceForImageName("square_corner.png"),
                Rotation = 180
            };
            layout.Children.Add(bottomRightCorner,
                                  new Rectangle(0.8, 1.0f - overlayMargin, 50, 50),
                                  AbsoluteLayoutFlags.PositionProportional);

            return layout;
        }
        

        /// <summary>
        /// The button stays disabled until both acknowledgement checkboxes are ticked.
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
        /// Needs signInButton, lbLoginBtn and lbTempLoginBtn, which only
        /// CreateEnterCodeAcceptLayout creates, so this must not run before that method.
        /// </summary>
        void DisableLogInButton()
        {
            // TabIndex -1 is the disabled marker that the button's click handler checks.
            signInButton.TabIndex = -1;
            signInButton.BackgroundColor = Color.FromHex("#e3e3e3");
            signInButton.TextColor = Color.FromHex("#ffffff");
            lbLoginBtn.TextColor = lbTempLoginBtn.DeselectedTextColor;
        }
        /// <summary>
        /// Reverses DisableLogInButton: TabIndex back to 0, the themed colour, full opacity, and
        /// the enabled caption colour from lbTempLoginBtn.
        /// </summary>
        void EnableLogInButton()
        {            
            signInButton.TabIndex = 0;
            signInButton.BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000"));
            signInButton.IsEnabled = true;
            signInButton.Opacity = 1.0f;
            lbLoginBtn.TextColor = lbTempLoginBtn.TextColor;
            lbLoginBtn.Opacity = 1.0f;
        }

        void createExpireVoucher()
        {
            var expireLb = new CustomLabel("ExpireLabel", pageId)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 11
            };
            expireLb.FixLineHeightiOS_UI();
            layout.Children.Add(expireLb);
            if (memberVoucher.isActiveStatus())
            {
                string date = DateTimeExtension.caculateDayForValidity(memberVoucher.ExpiryDate);
                if (date.Equals("No Expiry"))
                {
                    expireLb.Text = date.ToUpper();
                }
                else
                {
                    expireLb.Text = string.Format(Message.ValidUntilOnFormatText, date).ToUpper();
                }
                expireLb.TextColor = Color.FromHex("#1abc9c");
            }
            else
            {
                expireLb.TextColor = Color.FromHex("#e74c3c");
                if (memberVoucher.isUsedStatus())
                {
                    expireLb.Text = "USED";
                }
                else if (memberVoucher.isExpiredStatus())
                {
                    expireLb.Text = "EXPIRED";
                }
            }
        }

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
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_ScanMerchantQRCode) ?? false;
        }
        private bool isTapToUtilize()
        {
            return memberVoucher?.UtilizationType.ToLower().Equals(Text_TapToUtilize) ?? false;
        }

        void CreateVoucherUsedOrExpiredOn()
        {
            var lb = new CustomLabel("CostPointsLabel", pageId)
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Opacity = 0.8,
                FontSize = 15,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = 52
            };
            layoutBottom.Children.Add(lb);
            if (memberVoucher.isUsedStatus())
            {
                string lbText = "Voucher used on {0}";
                string date = "N/A";
                if (memberVoucher.Status.Equals("COLLECTED"))
                {
                    if (memberVoucher.CollectedDate.HasValue)
                    {
                        date = memberVoucher.CollectedDate.Value.ToString("dd MMM yyyy");
                    }
                }
                else
                {
                    if (memberVoucher.UtilizeDate.HasValue)
                    {
                        date = memberVoucher.UtilizeDate.Value.ToString("dd MMM yyyy");
                    }
                }
                lb.Text = string.Format(lbText, date);
            }
            else if (memberVoucher.isExpiredStatus())
            {
                 lb.Text = "Voucher expired on" + DateTimeExtension.caculateDayLeft_V3(memberVoucher.ExpiryDate, true, " dd MMM yyyy", "{0}", false);
            }
        }


        void CreateVoucherRedeemText()
        {
            var pointStack = new CustomStackLayout(null)
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 0, 0),
                HeightRequest = 52,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            layoutBottom.Children.Add(pointStack);

            var pointValue = memberVoucher.CostValue - myPoint;
            var lbYouNeedPointText = new CustomLabel("YouNeed_Text", pageId);
            var lbMorePointText = new CustomLabel("MorePts_Text", pageId);
            var lbToRedeem = new CustomLabel("ToRedeem_Text", pageId);

            string[] lbTextList = { lbYouNeedPointText.Text + " ", CommonUtils.ConvertNumber(pointValue) + " " + lbMorePointText.Text + " ", lbToRedeem.Text };
            string[] fontName = { "Futura Book", "FuturaPTDemi","Futura Book" };

            for (int i = 0; i < lbTextList.Length; i++)
            {
                var lb = new CustomLabel("CostPointsLabel", pageId)
                {
                    FontFamily = WalletExtension.DeviceFontFamilyValue(fontName[i]),
                    Opacity = 0.8,
                    FontSize = 17,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    Text = lbTextList[i],
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                pointStack.Children.Add(lb);
            }
        }

        /// <summary>
        /// Adds the voucher image with a height derived from the page width and the configured
        /// aspect ratio, an optional category pill, and a hidden "used" marker.
        /// </summary>
        void createVoucherImage()
        {
            double wp = App.Instance.MainPageWidth;
            double hp = App.Instance.MainPageHeight;
            float ratio = App.Instance.appConfig.VoucherImageWidthHeightAspectRatio;
            // Width minus both margins, truncated to int, divided by the ratio, then truncated
            // again. For example, 375 wide with a ratio of 1.5 gives (int)335 / 1.5 = 223.3, so
            // the height is 223.
            int heightImage = (int)((int)(wp - 2 * this.marginVal) / ratio);
            AbsoluteLayout imageLayout = new AbsoluteLayout
            {
                WidthRequest = layout.Width,
                HeightRequest = heightImage
            };
            layout.Children.Add(imageLayout);
            //Create Image view
            CachedImage image = new CachedImage()
            {
                WidthRequest = layout.Width,
                HeightRequest = heightImage,
                Aspect = Aspect.AspectFill,
                Source = memberVoucher.Image
            };
			imageLayout.Children.Add(image, new Rectangle(0.5,
											  0.5, 1, 1),
											  AbsoluteLayoutFlags.All);

            // The category pill appears only when VoucherCategory has text.
            if (!string.IsNullOrEmpty(memberVoucher.VoucherCategory))
            {
                var cbShowBottomLabel = new CustomLabel("VoucherCategory_ShowBottomInsteadOfTop", pageId);
                // The pill position comes from whether two config labels are visible: each visible
                // flag moves it from 0 to 1 in the proportional position, that is from top to
                // bottom and from left to right.
                int topMargin = cbShowBottomLabel.IsVisible ? 1 : 0;
                var cbShowRightLabel = new CustomLabel("VoucherCategory_ShowRightInsteadOfLeft", pageId);
                int leftMargin = cbShowRightLabel.IsVisible ? 1 : 0;

                AbsoluteLayout categoryLabelLayout = new AbsoluteLayout()
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(8, 8),
                };
                // Only the position is proportional. The pill sizes to its text and is 26 units
                // tall.
                imageLayout.Children.Add(categoryLabelLayout, new Rectangle(leftMargin, topMargin, AbsoluteLayout.AutoSize, 26),
                                  AbsoluteLayoutFlags.PositionProportional);

                var markerCategory = new PhotoViewerTest.RoundedBox
                {
                    CornerRadius = 14,
                    BackgroundColor = (memberVoucher.isUsedStatus()||memberVoucher.isExpiredStatus()) ? Color.FromHex("#666666") : Color.FromHex("#656565"),
                };
                categoryLabelLayout.Children.Add(markerCategory, new Rectangle(0.5, 0.5, 1, 26),
                                          AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                var lbCategory = new CustomLabel(null, null)
                {
                    Text = memberVoucher.VoucherCategory,
                    TextColor = Color.White,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 11.8,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                    Padding = new Thickness(12, 0)
                };
                categoryLabelLayout.Children.Add(lbCategory, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 26),
                                                AbsoluteLayoutFlags.PositionProportional);
            }

            double ratioLabel = 1.7f;
            // Rotated -30 degrees and sized 170 by 69.7 (100 and 41 times 1.7). It starts hidden,
            // and nothing on this page makes it visible.
            imgUsedMarket = new CustomImage("Used_Image_Marker", pageId) { 
                Rotation = -30, 
                Aspect = Aspect.AspectFit,
                IsVisible = false,
            };
            
            imageLayout.Children.Add(imgUsedMarket, new Rectangle(0.5, 0.5, (float)(100 * ratioLabel), (float)(41 * ratioLabel)),
                                          AbsoluteLayoutFlags.PositionProportional);
        }

        /// <summary>
        /// Builds the text block under the image: the status or date line with an optional
        /// location, the voucher number, name, short description, and the cost row. expireLb and
        /// costLb are kept in fields for UpdateRedemptionVoucherCostTextColor.
        /// </summary>
        void createLayoutIssuer()
        {
            StackLayout layout = new StackLayout()
            {
                Spacing = 0
            };
            this.layout.Children.Add(layout);
            //Create a issued by label
            StackLayout stackIssuedByLayout = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };
            layout.Children.Add(stackIssuedByLayout);
            expireLb = new CustomLabel("ExpireLabel", pageId)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 11
            };
            expireLb.FixLineHeightiOS_UI();
            stackIssuedByLayout.Children.Add(expireLb);


            // The location label is added to the row straight away but shown only for used
            // vouchers, where it lists UtilizeLocationName at the right end of the row.
            var locationLabel = new CustomLabel("ExpireLabel", pageId)
            {
                TextColor = Color.Black,
                FontSize = 11,
                IsVisible = false,

                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            locationLabel.FixLineHeightiOS_UI();
            stackIssuedByLayout.Children.Add(locationLabel);

            // Stays empty when a used voucher has no date for its branch, so the "used on" line
            // then ends with nothing after it.
            string date = "";
            if (memberVoucher.isActiveStatus())
            {
                // The literal "No Expiry" returned by caculateDayForValidity is shown as is,
                // uppercased. Any other value is put into ValidUntilOnFormatText.
                string dateStr = DateTimeExtension.caculateDayForValidity(memberVoucher.ExpiryDate);
                if (dateStr.Equals("No Expiry"))
                {
                    expireLb.Text = dateStr.ToUpper();
                }
                else
                {
                    expireLb.Text = string.Format(Message.ValidUntilOnFormatText, dateStr).ToUpper();
                }
                expireLb.TextColor = Color.Black;

                var voucherCodeLabel = new CustomLabel
                {
                    Margin = new Thickness(0, 2, 0, 0),
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontSize = 11,
                    FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
                };
                layout.Children.Add(voucherCodeLabel);
                var lbVoucherNum = new CustomLabel("VoucherNumberLabel", pageId);
                voucherCodeLabel.Text = lbVoucherNum.Text + " " + memberVoucher.VoucherNumber;
            }
            else if (memberVoucher.isUsedStatus() || memberVoucher.isExpiredStatus())
            {
                expireLb.TextColor = Color.Black;
                if (memberVoucher.isUsedStatus())
                {
                    // A voucher whose Status is exactly "COLLECTED" takes its date from
                    // CollectedDate. Any other used status takes it from UtilizeDate, both as "dd
                    // MMM yyyy".
                    if (memberVoucher.Status.Equals("COLLECTED"))
                    {
                        if (memberVoucher.CollectedDate.HasValue)
                        {
                            date = memberVoucher.CollectedDate.Value.ToString("dd MMM yyyy");
                        }
                    }
                    else
                    {
                        if (memberVoucher.UtilizeDate.HasValue)
                        {
                            date = memberVoucher.UtilizeDate.Value.ToString("dd MMM yyyy");
                        }
                    }
                    // The "UsedOnFormat" text, or "Used On {0}" when it has none, receives the
                    // date, and the result is uppercased.
                    string txtUsedOnFormat = new CustomLabel("UsedOnFormat", pageId).Text;
                    string defaultLbTextUsedOn = string.IsNullOrEmpty(txtUsedOnFormat) ? "Used On {0}" : txtUsedOnFormat;
                    expireLb.Text = string.Format(defaultLbTextUsedOn, date).ToUpper();

                    var voucherCodeLabel = new CustomLabel
                    {
                        Margin = new Thickness(0, 2, 0, 0),
                        TextColor = Color.Black,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 11,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("OpenSans-Regular"),
                        CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
                    };
                    layout.Children.Add(voucherCodeLabel);
                    var lbVoucherNum = new CustomLabel("VoucherNumberLabel", pageId);
                    voucherCodeLabel.Text = lbVoucherNum.Text + " " + memberVoucher.VoucherNumber;


                    locationLabel.IsVisible = true;
                    var lbUsedLocationText = new CustomLabel("UsedLocationText", pageId);
                    locationLabel.Text = lbUsedLocationText.Text + " " + memberVoucher.UtilizeLocationName;
                }
                else if (memberVoucher.isExpiredStatus())
                {
                    // Expired vouchers pass the "ExpiredOnFormat" format, or "Expired On {0}", to
                    // caculateDayLeft_V3 along with ExpiryDate.
                    var lbTextExpiredOnFormat = new CustomLabel("ExpiredOnFormat", pageId);
                    string defaultLbTextExpiredOn = string.IsNullOrEmpty(lbTextExpiredOnFormat.Text) ? "Expired On {0}" : lbTextExpiredOnFormat.Text;
                    expireLb.Text = (DateTimeExtension.caculateDayLeft_V3(memberVoucher.ExpiryDate, true, "dd MMM yyyy", defaultLbTextExpiredOn, true).ToUpper());
                }
            }
            else if (memberVoucher.isRedeemStatus())
            {
                // Rewards still to be redeemed show the redeem-before text built from EndDate
                // instead of a validity date.
                expireLb.Text = DateTimeExtension.caculateDayLeftForRedeem(memberVoucher.EndDate, Message.RedeemBefore, "dd MMM yyyy").ToUpper();
                expireLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
            }


            CustomLabel voucherNameLabel = new CustomLabel("VoucherNameLabel", pageId)
            {
                Text = memberVoucher.VoucherName ?? "",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                FontSize = 15.3,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                Margin = new Thickness(0, 8, 0, 0)
            };
            layout.Children.Add(voucherNameLabel);

            if (!string.IsNullOrEmpty(memberVoucher?.ShortDescription))
            {
                CustomLabel shortDescLabel = new CustomLabel("ShortDescLabel", pageId)
                {
                    Text = memberVoucher?.ShortDescription ?? "",
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                    FontSize = 13,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                shortDescLabel.FixLineHeightiOS_UI();
                layout.Children.Add(shortDescLabel);
            }

            StackLayout stackCost = new CustomStackLayout(null)
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Margin = new Thickness(0, 16, 0, 0)
            };
            layout.Children.Add(stackCost);

            CustomLabel originalPrice = new CustomLabel(null, null)
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 17,
                TextColor = Color.FromHex("#989898"),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                TextDecorations = TextDecorations.Strikethrough
            };
            stackCost.Children.Add(originalPrice);

            // The struck-through usual price is shown only when UsualPrice has text, converted
            // through ConvertNumberFromString.
            if (string.IsNullOrEmpty(memberVoucher?.UsualPrice))
            {
                originalPrice.IsVisible = false;
            }
            else
            {
                originalPrice.IsVisible = true;
                var usualPriceValue = CommonUtils.ConvertNumberFromString(memberVoucher.UsualPrice);
                originalPrice.Text = usualPriceValue + " " + Message.PointType_Label;
            }
            // costLb is built from "ShowFreeTextForZeroPoint", so a voucher costing 0 or less
            // keeps that key's configured text. Only when that text is empty does "Free" appear.
            costLb = new CustomLabel("ShowFreeTextForZeroPoint", pageId)
            {
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Opacity = (memberVoucher?.CostValue <= 0 ? 0.8 : 1),
                FontSize = 17,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61")),
            };
            stackCost.Children.Add(costLb);

            // A positive cost is shown as the converted number plus the point label. For example,
            // 500 gives ConvertNumber(500) followed by PointType_Label.
            if (memberVoucher?.CostValue > 0)
            {
                costLb.Text = CommonUtils.ConvertNumber(memberVoucher?.CostValue) + " " + Message.PointType_Label;
            }
            else
            {
                if (string.IsNullOrEmpty(costLb.Text))
                {
                    costLb.Text = "Free";
                }
            }
            // When the config hides costLb, the whole cost row, including the usual price, is
            // removed.
            if (!costLb.IsVisible)
            {
                layout.Children.Remove(stackCost);
            }

            // In redeem status, a cost of exactly 0 is relabelled as complimentary and any other
            // cost is coloured by affordability. Used and expired vouchers get grey cost text.
            if (isRedeem())
            {
                if (memberVoucher?.CostValue == 0)
                {
                    var complimentaryText = new CustomLabel("ComplimentaryText", pageId);
                    var complimentaryString = string.IsNullOrEmpty(complimentaryText.Text) ? "Complimentary" : complimentaryText.Text;
                    costLb.Text = complimentaryString;
                    costLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
                }
                else
                {
                    UpdateRedemptionVoucherCostTextColor();
                }
            }
            else if (memberVoucher.isUsedStatus() || memberVoucher.isExpiredStatus())
            {
                costLb.TextColor = Color.FromHex("#989898");
            }

            var dividerLine = new CustomBoxView(null, null)
            {
                Color = Color.Black,
                Opacity = 0.100f,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                Margin = new Thickness(0, 16, 0, 0)
            };
            layout.Children.Add(dividerLine);
        }


        /// <summary>
        /// Colours the cost by whether myPoint covers it. A shortfall gets dark cost text at 0.8
        /// opacity and dims expireLb to 0.4, while an affordable cost gets the blue-toned theme
        /// colour. It needs createLayoutIssuer to have created both labels.
        /// </summary>
        void UpdateRedemptionVoucherCostTextColor()
        {
            if (!isEnoughPointToRedeem())
            {
                costLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"));
                costLb.Opacity = 0.8;
                expireLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"));
                expireLb.Opacity = 0.4;
            }
            else
            {
                costLb.TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColorV3("#0f3a61"));
                costLb.Opacity = 0.8;
            }
        }

        void createVoucherType()
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
            };
            this.layout.Children.Add(layout);

            StackLayout nameLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(nameLayout);

            if (memberVoucher.isRedeemStatus())
            {
                //Cost Point
                var lbCostNumPoint = new CustomLabel("PointsLabel", pageId)
                {
                    Text = memberVoucher.CostValue.ToString() + " " + Message.Points,
                    Margin = new Thickness(0, 0, 20, 0),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Start
                };
                nameLayout.Children.Add(lbCostNumPoint);
            }

            //Voucher Form
            bool isPsysical = memberVoucher.VoucherForm.Equals("P");
            CustomLabel voucherTypeLb = new CustomLabel("VoucherTypeLabel", pageId)
            {
                Text = (isPsysical ? Message.PhysicalVoucher : Message.EVoucher),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill
            };
            nameLayout.Children.Add(voucherTypeLb);

            //VoucherNumber
            if (!string.IsNullOrEmpty(memberVoucher.VoucherNumber))
            {
                var lbVoucherNum = new CustomLabel("VoucherNumberLabel", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLayout.Children.Add(lbVoucherNum);

                if (string.IsNullOrEmpty(lbVoucherNum.Text))
                {
                    lbVoucherNum.Text = "Item NO";
                }

                CustomLabel lbVoucherNumId = new CustomLabel("ExpireLabel", pageId)
                {
                    Text = memberVoucher.VoucherNumber,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                lbVoucherNumId.FixLineHeightiOS_UI();
                nameLayout.Children.Add(lbVoucherNumId);
            }


            //Second line
            StackLayout secondLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(secondLayout);

            //Expired Day
            var txtExpiredDayLabel = new CustomLabel("ExpireLabel", pageId);
            txtExpiredDayLabel.FixLineHeightiOS_UI();
            layout.Children.Add(txtExpiredDayLabel);
            if (memberVoucher.isRedeemStatus())
            {
                var lbRedeemBy = new CustomLabel("RedeemByLabel", pageId);
                txtExpiredDayLabel.Text = string.Format(lbRedeemBy.Text, DateTimeExtension.caculateDayLeftForRedeem_FullScreen(memberVoucher.EndDate));
            }
            else
            {
                string validityTimeString = DateTimeExtension.caculateDayForValidity(memberVoucher.ExpiryDate);

                if (validityTimeString.Equals("No Expiry"))
                {
                    txtExpiredDayLabel.Text = validityTimeString;
                }
                else
                {
                    var lbExpriredDayFormat = new CustomLabel("ExpriredDayFormatLabel", pageId);
                    txtExpiredDayLabel.Text = string.Format(lbExpriredDayFormat.Text, validityTimeString);
                }
            }


            //Reference number
            if (memberVoucher.HasShowReferenceNumber())
            {
                CustomLabel referenceNumLabel = new CustomLabel("VoucherReferenceLabel", pageId)
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center
                };
                secondLayout.Children.Add(referenceNumLabel);

                if (string.IsNullOrEmpty(referenceNumLabel.Text))
                {
                    referenceNumLabel.Text = "Ref:";
                }

                //Reference number
                CustomLabel lbReferenceNumId = new CustomLabel("ExpireLabel", pageId)
                {
                    Text = memberVoucher.RefNumber,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.Center,
                };
                lbReferenceNumId.FixLineHeightiOS_UI();
                secondLayout.Children.Add(lbReferenceNumId);
            }
        }

        void createLayoutType()
        {
            StackLayout layout = new StackLayout()
            {
                Spacing = 0
            };
            this.layout.Children.Add(layout);
            Label txtTypeLabel = new Label
            {
                Text = "TYPE",
                FontSize = 13,
                TextColor = textHighLightColor,
                FontAttributes = FontAttributes.Bold
            };
            layout.Children.Add(txtTypeLabel);
            string voucherType = "";
            if (memberVoucher.VoucherForm.Equals("P"))
            {

                var lbPhysVoucher = new CustomLabel("PhysicalForCollectionLabel", pageId);
                voucherType = lbPhysVoucher.Text;
            }
            else
            {
                var lbEVoucher = new CustomLabel("ElectronicInWalletLabel", pageId);
                voucherType = lbEVoucher.Text;
            }
            Label txtTypeContentLabel = new Label
            {
                Text = voucherType,
                FontSize = 13,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
            };
            layout.Children.Add(txtTypeContentLabel);
        }

        /// <summary>
        /// Nothing is added when AvailableAt is empty, so no heading appears without content.
        /// </summary>
        void createLayoutAvailableAt()
        {

            if (string.IsNullOrEmpty(memberVoucher.AvailableAt))
            {
                return;
            }

            StackLayout stackAvailableAt = new StackLayout()
            {
                Spacing = 0
            };
            this.layout.Children.Add(stackAvailableAt);

            CustomLabel lbAvailableLabel = new CustomLabel("AvailableAtLabel", pageId)
            {
                Margin = new Thickness(0, 20, 0, 8),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2f)
            };
            stackAvailableAt.Children.Add(lbAvailableLabel);
            String stringLabel = lbAvailableLabel.Text;
            lbAvailableLabel.Text = stringLabel.ToUpper();
            CustomLabel lbAvailableAtContentLabel = new CustomLabel("AvailableAtContentLabel", pageId)
            {
                Text = memberVoucher.AvailableAt ?? "",
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8,
            };
            lbAvailableAtContentLabel.FixLineHeightiOS_UI();
            stackAvailableAt.Children.Add(lbAvailableAtContentLabel);
        }

        /// <summary>
        /// The description block. For rewards in redeem status, it is preceded by an underlined
        /// link label when both the URL label and the URL link have text.
        /// </summary>
        void createLayoutDescription()
        {
            StackLayout stackDesc = new StackLayout()
            {
                Spacing = 0
            };
            this.layout.Children.Add(stackDesc);

            if (memberVoucher.isRedeemStatus())
            {
                // Both fields must be non-empty. The tap opens the link in a WebViewPage without
                // logo or menu and records the access once the page has opened.
                if (!string.IsNullOrEmpty(memberVoucher?.RewardDetailUrlLabel) && !string.IsNullOrEmpty(memberVoucher.RewardDetailUrlLink))
                {
                    var urlLabel = new CustomLabel("ShortDescLabel", pageId)
                    {
                        Text = memberVoucher?.RewardDetailUrlLabel,
                        FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                        FontSize = 14,
                        TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                        TextDecorations = TextDecorations.Underline,
                        Margin = new Thickness(0, 0, 0, 15)
                    };
                    urlLabel.FixLineHeightiOS_UI();
                    stackDesc.Children.Add(urlLabel);

                    TapGestureRecognizer tapUrl = new TapGestureRecognizer();
                    tapUrl.Tapped += async (s, e) =>
                    {
                        await TapManager.GetInstance().AllowOneAsync(async () =>
                        {
                            WebViewPage page = new WebViewPage(memberVoucher.RewardDetailUrlLink, false);
                            page.ShowLogo(false);
                            page.IsShowMenu = false;

                            await OpenPageAsync(page);

                            TrackingManager.GetInstance().Access_RewardDetailURL(memberVoucher.RewardDetailUrlLink);
                        });
                    };
                    urlLabel.GestureRecognizers.Add(tapUrl);
                }
            }

            CustomLabel lbDesc = new CustomLabel("LongDescContentLabel", pageId)
            {
                Text = memberVoucher.VoucherDescription,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                FontSize = 17,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8,
            };
            lbDesc.FixLineHeightiOS_UI();
            stackDesc.Children.Add(lbDesc);
        }

        /// <summary>
        /// Returns without adding anything when the voucher has no terms text.
        /// </summary>
        void createLayoutTermAndCondition()
        {
            if (string.IsNullOrEmpty(memberVoucher.TermsAndConditions))
            {
                return;
            }
            StackLayout stackTrAndC = new StackLayout()
            {
                Spacing = 0
            };
            this.layout.Children.Add(stackTrAndC);

            CustomLabel lbTrAndCLabel = new CustomLabel("TermAndConditionLabel", pageId)
            {
                Margin = new Thickness(0, 20, 0, 8),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2f)
            };
            stackTrAndC.Children.Add(lbTrAndCLabel);
            lbTrAndCLabel.Text = lbTrAndCLabel.Text.ToUpper();
            CustomLabel lbTrAndCContentLabel = new CustomLabel("TermAndConditionContentLabel", pageId)
            {
                Text = memberVoucher.TermsAndConditions ?? "",
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Opacity = 0.8,
            };
            lbTrAndCContentLabel.FixLineHeightiOS_UI();
            stackTrAndC.Children.Add(lbTrAndCContentLabel);
        }


        //Box info
        StackLayout createLayoutBoxInfo(string title, string content)
        {

            StackLayout infoLayoutBox = new StackLayout()
            {
                BackgroundColor = buttonColor,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };

            infoLayoutBox.Spacing = 0;


            Label titleLabel = new Label
            {
                Text = title,
                FontSize = 13,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 0)
            };
            infoLayoutBox.Children.Add(titleLabel);
            Label lb = new Label
            {
                Text = content,
                FontSize = 14,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };
            infoLayoutBox.Children.Add(lb);

            return infoLayoutBox;
        }
        void createTextVoucherUsed()
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Margin = new Thickness(0,0,0,10)
            };
            layoutBottom.Children.Add(layout);
            string usedString = new CustomLabel("USED_Label", pageId).Text;
            if (memberVoucher.Status.Equals("COLLECTED"))
            {
                usedString = new CustomLabel("COLLECTED_Label", pageId).Text;
            }
            Label lbContent = new Label
            {
                Text = new CustomLabel("ThisVoucherIsLabel", pageId).Text + " " + usedString,
                FontSize = 20,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            layout.Children.Add(lbContent);

            Label storeLb = new Label
            {
                Text = (string.IsNullOrEmpty(memberVoucher.UtilizeLocationName) ? "N/A" : memberVoucher.UtilizeLocationName),
                FontSize = 12,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(storeLb);

            Label usedOnLb = new Label
            {
                Text = (memberVoucher.UtilizeDate.HasValue ? memberVoucher.UtilizeDate.Value.ToString(("dd-MM-yyyy hh:mmtt")) : "N/A"),
                FontSize = 12,
                TextColor = Color.Red,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(usedOnLb);
        }

        void createTextVoucherCollected()
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            this.layout.Children.Add(layout);
            Label label = new Label
            {
                Text = Message.VoucherNeedToBeCollectedText,
                FontSize = 20,
                TextColor = textHighLightColor,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(label);
        }

        /// <summary>
        /// Button for "scanmerchantqrcode" vouchers. Its tap checks connectivity and camera
        /// permission and then opens the scanner overlay.
        /// </summary>
        void createButton_TapToUse()
        {
            btnTapToUse = new CustomButton("TapToUseBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btnTapToUse.Clicked += (object sender, EventArgs e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    ButtonClicked_TapToUse(sender, e);
                });
            };
            var text = btnTapToUse.Text.ToUpper();
            btnTapToUse.Text = text;
            layoutBottom.Children.Add(btnTapToUse);
        }

        /// <summary>
        /// Default action button for active vouchers: it asks the view model to show the voucher
        /// number as a QR code or a barcode.
        /// </summary>
        void createButton_ScanToUse_NEW()
        {
            CustomButton btnShowQRToUse_New = new CustomButton("ShowQrToUseBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btnShowQRToUse_New.Clicked += (object sender, EventArgs e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    ButtonClicked_ScanToUse(sender, e);
                });
            };
            var text = btnShowQRToUse_New.Text.ToUpper();
            btnShowQRToUse_New.Text = text;
            layoutBottom.Children.Add(btnShowQRToUse_New);
        }

        /// <summary>
        /// The button's own configured text wins. Only when it is empty is the "EnterCodeLabel"
        /// text used.
        /// </summary>
        void createButton_EnterCode()
        {
            CustomButton btnEnterCode = new CustomButton("ShowEnterCodeBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btnEnterCode.Clicked += (object sender, EventArgs e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    ButtonClicked_EnterCode(sender, e);
                });
            };
            // This is the only action button whose text is not uppercased here.
            var text = new CustomLabel("EnterCodeLabel", pageId).Text;
            if (!string.IsNullOrEmpty(btnEnterCode.Text))
            {
                text = btnEnterCode.Text;
            }
            btnEnterCode.Text = text;
            layoutBottom.Children.Add(btnEnterCode);
        }


        /// <summary>
        /// Redeem button for vouchers in redeem status. Its text comes from the first matching
        /// rule: the voucher's RedeemText for auto-utilized vouchers, then an add-to-wallet text
        /// for zero-cost vouchers, then the configured redeem text.
        /// </summary>
        void createButton_Redeem()
        {
            CustomButton btnRedeem = new CustomButton("RedemptBtn", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(10, 10),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };
            btnRedeem.Clicked += (object sender, EventArgs e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    ButtonClicked_RedeemVoucher(sender, e);
                });
            };
            // Auto-utilized vouchers use RedeemText only when it is non-empty, and otherwise fall
            // through to the cost rules.
            if (memberVoucher.IsAutoUtilized() && !memberVoucher.RedeemText.IsNullOrEmpty())
            {
                btnRedeem.Text = memberVoucher.RedeemText.ToUpper();
            }
            else if (memberVoucher.CostValue == 0)
            {
                var lbAddToWallet = new CustomLabel("AddToWalletText", pageId);
                var redeemButtonString = string.IsNullOrEmpty(lbAddToWallet.Text) ? "Add To Wallet".ToUpper() : lbAddToWallet.Text.ToUpper();
                btnRedeem.Text = redeemButtonString;
            }
            else
            {
                var text = btnRedeem.Text.ToUpper();
                btnRedeem.Text = text;
            }
            layoutBottom.Children.Add(btnRedeem);
        }

        void createButton_ScanToUse()
        {
            StackLayout layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center
            };
            layoutBottom.Children.Add(layout);
            Label label = new Label
            {
                Text = "Scan to Use",
                FontSize = 20,
                TextColor = textHighLightColor,
                HorizontalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(label);

            ZXingBarcodeImageView barcode = new ZXingBarcodeImageView
            {
                WidthRequest = 200,
                HeightRequest = 200,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BarcodeValue = memberVoucher.VoucherNumber,
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                BarcodeOptions = new QrCodeEncodingOptions { Height = 200, Width = 200, Margin = 1 },
                Aspect = Aspect.AspectFill
            };
            layout.Children.Add(barcode);
        }

        /// <summary>
        /// Lets the view-model base class obtain this page as its IVoucherDetailView.
        /// </summary>
        public override IVoucherDetailView GetMvvmView()
        {
            return this;
        }

        public void UseVoucherFinished(bool isSuccessful)
        {

        }

        /// <summary>
        /// After the base class closes the shown code, HandleAction runs.
        /// </summary>
        public override void OnShowQrCodeCloseAction()
        {
            base.OnShowQrCodeCloseAction();
            HandleAction();
        }

        /// <summary>
        /// With no network an error is shown. Otherwise the code format follows
        /// appConfig.VoucherCodeImageDisplay: QR_CODE gives a QR code, and any other value gives a
        /// barcode, both built from VoucherNumber.
        /// </summary>
        void ButtonClicked_ScanToUse(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Errors.NetworkIssue());
                return;
            }

            bool isUseQRCode = App.Instance.appConfig.VoucherCodeImageDisplay == BarCodeFormat.QR_CODE ? true : false;
            viewModel.ShowQRCodeOrBarCodeImage(isUseQRCode, memberVoucher.VoucherNumber, memberVoucher.VoucherName);
        }

        /// <summary>
        /// A connectivity check comes first, so the code form never opens offline.
        /// </summary>
        private void ButtonClicked_EnterCode(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Errors.NetworkIssue());
                return;
            }
            CreateEnterCodeAcceptLayout();
        }

        async void ButtonClicked_TapInFrontOfCashierToUse(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Errors.NetworkIssue());
                return;
            }
            var btn = ((Button)sender);
            if (!isTapInFrontFocus)
            {
                isTapInFrontFocus = true;
                btn.Text = new CustomLabel("TapAgainToCorfimLabel", pageId).Text;
                btn.BackgroundColor = Color.Red;
            }
            else
            {
                isTapInFrontFocus = false;
                var locationCode = App.Instance.appConfig.DefaultUtilizedLocationCode;

                if (App.Instance.appConfig.DefaultUtilizedLocationCode == null || App.Instance.appConfig.DefaultUtilizedLocationCode == "")
                {
                    locationCode = App.Instance.AppSettings.MemberLocationCode;
                }

                bool isUseSuccessful = await viewModel.UseVoucher(memberVoucher, locationCode);

                if (isUseSuccessful)
                {
                    App.Instance.IsReloadVoucher = true;
                    memberVoucher.Status = VoucherStatus.USED.ToString();
                }
            }
        }

        void disableButton(Button btn)
        {
            try
            {
                btn.BackgroundColor = Color.Gray;
                btn.IsEnabled = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the redeem confirmation unless the app is offline or the tapped button is
        /// disabled.
        /// </summary>
        void ButtonClicked_RedeemVoucher(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Errors.NetworkIssue());
                return;
            }
            var btn = ((Button)sender);
            if (!btn.IsEnabled)
            {
                return;
            }

            ShowConfirmLayout();
        }

        /// <summary>
        /// Tap-to-use handler: it checks the network first, then goes through the camera permission
        /// check to the scanner overlay.
        /// </summary>
        async void ButtonClicked_TapToUse(object sender, EventArgs e)
        {
            if (!WalletService.CheckNetworkConnectivity())
            {
                DisplayLoadError(Errors.NetworkIssue());
                return;
            }

            await ShowScanQRScreen();
        }

        /// <summary>
        /// Asks for camera permission. When it is refused, a popup offers to open the app settings,
        /// and the scanner is not built.
        /// </summary>
        async Task ShowScanQRScreen()
        {
            var cameraYes = await WalletExtension.CheckPermission(Plugin.Permissions.Abstractions.Permission.Camera);
            if (!cameraYes)
            {
                // By this point cameraYes is false, so the message is always MustGrantPermissions
                // followed by a newline and Message.Camera.
                String txt = "\n";
                txt += cameraYes ? "" : Message.Camera;

                ShowPopupMessage(Message.MustGrantPermissions + txt, () => { CrossPermissions.Current.OpenAppSettings(); }, () => { }, Message.OpenAppSettings, Message.Cancel);
                return;
            }

            scanQrCode = true;

            CreateScanQrCodeLayout();
        }

        /// <summary>
        /// Handles a scanned text. Only text starting with "tenantCode=", in any letter case, is
        /// accepted, and the rest of the text is sent to UseVoucher as the merchant code. Anything
        /// else shows the invalid QR error.
        /// </summary>
        public async Task CallbackScanQrCodeAsync(string scanData)
        {
            if (string.IsNullOrEmpty(scanData))
            {
                return;
            }
            String tenantData = "tenantCode=";

            // The prefix test is case-insensitive and the cut uses the prefix length of 11. For
            // example, "TENANTCODE=A12" passes and gives "A12".
            if (scanData.ToLower().StartsWith("tenantcode="))
            {
                var code = scanData.Substring(tenantData.Length);
                bool res = await viewModel.UseVoucher(memberVoucher, code);
                // On success, the voucher list is flagged for reload, the voucher is marked USED
                // locally and the enter-code success screen is shown. A false result adds nothing
                // here.
                if (res)
                {
                    App.Instance.IsReloadVoucher = true;
                    memberVoucher.Status = VoucherStatus.USED.ToString();
                    CreateSuccessLayoutWithEnterCode();
                }
            }
            else
            {
                ShowErrorLayout(Message.Voucher_InvalidQrCode);
            }
        }

        /// <summary>
        /// Shown when a reward has no quantity left. Dismissing it flags the voucher list for
        /// reload and leaves the page.
        /// </summary>
        public void DisplayNoMoreAvailableQuanlity()
        {
            ShowPopupMessage_V2(Message.NoMoreAvailableQuantityText, () => {
                App.Instance.IsReloadVoucher = true;
                // Calls the base class back behaviour directly, so this class's
                // OnBackButtonPressed override, with its guard and redemption-page navigation,
                // does not run.
                base.OnBackButtonPressed();
            }, null, "", "");
        }
    }
}
