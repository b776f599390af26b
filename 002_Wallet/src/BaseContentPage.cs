/*
 * Creates and binds a view model, then builds one absolute layout for the page. That layout stacks
 * the page body under a barcode viewer, a bottom confirm sheet, a loading overlay and a centred
 * message popup, each hidden until a Show or Create method turns it on. Subclasses fill
 * mainContainerLayout through BuildMainContainer, which runs inside the base constructor, so their
 * overrides execute before the subclass constructor body. LoadData keeps fetched results in
 * App-wide dictionaries keyed by string and marks them stale after the configured refresh
 * interval. Service errors reach the user through DisplayLoadError, which for two codes also
 * clears the session and returns to login.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Plugin.Geolocator;
using Wallet.CustomWebView;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;


namespace Wallet
{
    /// <summary>
    /// VM needs a public parameterless constructor because CreateNewVM builds it with new VM(). T
    /// is the view type the model binds to through BindView, supplied by the subclass's
    /// GetMvvmView.
    /// </summary>
    public abstract class BaseContentPage<T, VM> : ContentPage where T : MvvmView where VM : MvvmViewModel<T>, new()
    {
        /// <summary>
        /// Async producer of fresh data for LoadData, called only when the cache entry is missing,
        /// stale or a reload is forced.
        /// </summary>
        public delegate Task<X> DataLoader<X>();

        /// <summary>
        /// Receives the data LoadData chose, cached or fresh; it runs once for each LoadData call
        /// that completes.
        /// </summary>
        public delegate void DataHandler<X>(X data);

        /// <summary>
        /// Root of the page: BuildUI stacks every layer into it and assigns it to Content.
        /// </summary>
        private CustomAbsoluteLayout loadingContainer = new CustomAbsoluteLayout();

        /// <summary>
        /// Used as MinimumWidthRequest for popup buttons and, on iOS, as the fixed width of buttons
        /// whose caption is exactly OK or Cancel.
        /// </summary>
        private readonly int buttonMinimumWidth = 80;

        /// <summary>
        /// The bool constructor sets this before setup runs; every other path keeps the
        /// initializer's true.
        /// </summary>
        protected bool ShouldShowTabBar = true;

        /// <summary>
        /// Copied from the app theme when the page object is created.
        /// </summary>
        public bool IsNewLayout = App.Instance.AppTheme.IsNewLayoutStyle;

        /// <summary>
        /// Set by CreateNewVM or by the constructor that takes a view model, and bound to the view
        /// before BuildUI runs.
        /// </summary>
        protected VM viewModel;

        /// <summary>
        /// Bottom layer that subclasses fill in BuildMainContainer; it covers the whole page.
        /// </summary>
        protected CustomAbsoluteLayout mainContainerLayout = new CustomAbsoluteLayout();

        /// <summary>
        /// Full-page barcode viewer whose children are added by BuildScanQrCodeLayout on the first
        /// ShowQRCodeOrBarCodeImage call.
        /// </summary>
        public CustomAbsoluteLayout scanQrCodeLayout = new CustomAbsoluteLayout("ScanQRCodeLayout", "CommonPage")
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        /// <summary>
        /// Shared host for the bottom confirm sheets and the Apple sign-in sheet. Each Create or
        /// Show method clears its children first, so only one sheet lives here at a time.
        /// </summary>
        public CustomAbsoluteLayout confirmLayout = new CustomAbsoluteLayout("Loading_Layout", "CommonPage")
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            IsVisible = false
        };


        /// <summary>
        /// Called from the base constructor, so an override must not depend on anything the
        /// subclass constructor body assigns.
        /// </summary>
        public abstract T GetMvvmView();


        /// <summary>
        /// The view model must exist before BindView, and binding precedes BuildUI, so overrides of
        /// BuildMainContainer see a bound model.
        /// </summary>
        protected BaseContentPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            CreateNewVM();

            viewModel.BindView(GetMvvmView());

            BuildUI();
        }

        /// <summary>
        /// Key passed to the reCAPTCHA config, analytics and the config-label lookups used by the
        /// popups; subclasses override it to read their own settings.
        /// </summary>
        protected virtual string pageId
        {
            get
            {
                return "CommonPage";
            }
        }

        /// <summary>
        /// Set only by the string constructor, before setup runs.
        /// </summary>
        protected string WebViewPageId { get; set; }

        /// <summary>
        /// Uses a caller-supplied view model, so CreateNewVM is not called on this path.
        /// </summary>
        protected BaseContentPage(VM viewModel)
        {
            this.viewModel = viewModel;

            NavigationPage.SetHasNavigationBar(this, false);

            this.viewModel.BindView(GetMvvmView());

            BuildUI();
        }

        /// <summary>
        /// Runs the same setup as the parameterless constructor.
        /// </summary>
        protected BaseContentPage(Models.MenuItem menuItem)
        {
            InitSetup();
        }

        protected BaseContentPage(bool shouldShowTabBar)
        {
            // Assigned before InitSetup so any override called during setup already sees the
            // value.
            ShouldShowTabBar = shouldShowTabBar;
            InitSetup();
        }

        protected BaseContentPage(string webViewPageId)
        {
            // Assigned before InitSetup so overrides called during setup can read it.
            this.WebViewPageId = webViewPageId;
            InitSetup();
        }
        /// <summary>
        /// Each time the page shows, it records activity time and points reCAPTCHA and analytics at
        /// pageId. When the token-expired flag is set, it also reports the expired token once.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            TrackingManager.GetInstance().TrackingLastActivityTime();
            ReCaptchaServiceManager.GetInstance().SetPageConfig(pageId);
            MyAnalyticsManager.TrackingPage(pageId);
            // The flag is cleared before the popup is scheduled, so only the first page to appear
            // after it is set shows the token-expired popup.
            if (App.Instance.IsTokenExpiredStartApp)
            {
                App.Instance.IsTokenExpiredStartApp = false;
                // The popup opens 100 ms later, after OnAppearing has returned; returning false
                // stops the timer after one run.
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    // Code 9 takes the token-expired branch of DisplayLoadError, whose OK logs the
                    // user out.
                    DisplayLoadError(new Error { ErrorCode = 9 });
                    return false;
                });
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the SetPageConfig made in OnAppearing.
            ReCaptchaServiceManager.GetInstance().ClearPageConfig();
        }
        /// <summary>
        /// Same steps as the parameterless constructor, shared by the constructors that take a menu
        /// item, a flag or a page id.
        /// </summary>
        private void InitSetup()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            CreateNewVM();

            viewModel.BindView(GetMvvmView());

            BuildUI();
        }

        /// <summary>
        /// Virtual so a subclass can build its view model another way; the default relies on the
        /// new() constraint on VM.
        /// </summary>
        protected virtual void CreateNewVM()
        {
            viewModel = new VM();
        }

        /// <summary>
        /// Serves data from App.Instance.CachedData when the flag for cachedDataKey is true and
        /// forceReload is false. Otherwise it awaits loader, stores the result and the flag, and
        /// starts a timer that clears the flag after appConfig.RefreshInterval seconds so the next
        /// call reloads. Stale data stays in CachedData until it is overwritten. The handler is
        /// invoked on both paths. Being async void, the method cannot be awaited and returns to its
        /// caller at the first await.
        /// </summary>
        public virtual async void LoadData<X>(string cachedDataKey, DataLoader<X> loader, DataHandler<X> dataHandler, bool forceReload = false)
        {
            X data = default(X);
            bool hasCache = false;
            // A missing key leaves hasCache false, so the first call for a key always loads.
            App.Instance.CachedFlags.TryGetValue(cachedDataKey, out hasCache);
            if (hasCache && !forceReload)
            {
                object cachedData = null;
                App.Instance.CachedData.TryGetValue(cachedDataKey, out cachedData);
                // A true flag with no stored entry, or a stored null, hands default(X) to the
                // handler instead of triggering a load.
                if (cachedData != null)
                {
                    // The cast throws InvalidCastException if the same key was stored with a
                    // different type.
                    data = (X)cachedData;
                }
                dataHandler.Invoke(data);
            }
            else
            {
                data = await loader();
                // Flag and data are written together, but only the flag decides freshness.
                App.Instance.CachedFlags[cachedDataKey] = true;
                App.Instance.CachedData[cachedDataKey] = data;
                // Example: with RefreshInterval 60, a load at time 0 is reused by later calls
                // until about 60 s, when the flag turns false and the next call reloads.
                Device.StartTimer(TimeSpan.FromSeconds(App.Instance.appConfig.RefreshInterval), () =>
                {
                    App.Instance.CachedFlags[cachedDataKey] = false;
                    return false;
                });
                dataHandler.Invoke(data);
            }
        }

        /// <summary>
        /// Hook for subclasses to fill mainContainerLayout; it is called first in BuildUI, during
        /// the base constructor.
        /// </summary>
        public virtual void BuildMainContainer()
        {

        }

        /// <summary>
        /// Fetches member info, copies the balances and the nearest point expiry into AppSettings,
        /// then caches the whole response under the key UserInfo. Failures are sent through the
        /// app's exception report and not rethrown, so the returned task completes either way.
        /// </summary>
        protected async Task PreloadUserInfo()
        {
            try
            {
                // A null response changes nothing and leaves the earlier AppSettings values in
                // place.
                MemberInfoResponse memberInfo = await WalletService.GetMemberInfo();
                if (memberInfo != null)
                {

                    MembershipSummary membershipSummary = memberInfo.MembershipSummary;
                    IList<PointExpiry> expiries = memberInfo.MembershipSummary?.PointExpiries;
                    // Any missing level of the summary chain yields 0.0, so these settings get a
                    // number even when the service omits the data.
                    AppSettings.Instance.UserPoints = memberInfo?.MembershipSummary?.AccountSummary?.balance ?? 0.0;
                    AppSettings.Instance.UserChances = memberInfo?.MembershipSummary?.ChanceSummary?.Balance ?? 0.0;
                    // Takes the list's first entry as the nearest expiry, in the order the service
                    // returned it; an empty or missing list stores null.
                    AppSettings.Instance.NearestPointExpiry = (expiries != null && expiries.Count > 0) ? expiries[0] : null;
                    WalletExtension.CacheToMemWithKey("UserInfo", memberInfo);
                }
            }
            catch (Exception ex)
            {
                // The stack trace and message are written into the shared report model before
                // sending, so that model holds the latest failure.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
        }

        /// <summary>
        /// Children are stacked in the order added, so later ones draw on top: main content, QR
        /// viewer, confirm sheet, loading overlay, message popup.
        /// </summary>
        public virtual void BuildUI()
        {
            // Runs before the layers are added, so mainContainerLayout is already filled when it
            // joins the root.
            BuildMainContainer();

            // Each layer uses the proportional rectangle (0,0,1,1) with AbsoluteLayoutFlags.All,
            // so it fills the whole page.
            loadingContainer.Children.Add(mainContainerLayout,
                                          new Rectangle(0, 0, 1, 1),
                                          AbsoluteLayoutFlags.All);
            loadingContainer.Children.Add(scanQrCodeLayout,
                                              new Rectangle(0, 0, 1, 1),
                                              AbsoluteLayoutFlags.All);
            // Hidden until ShowQRCodeOrBarCodeImage runs; confirmLayout starts hidden from its own
            // initializer.
            scanQrCodeLayout.IsVisible = false;

            loadingContainer.Children.Add(confirmLayout,
                                         new Rectangle(0, 0, 1, 1),
                                         AbsoluteLayoutFlags.All);
            // Must run before the loadingLayout Add below because it assigns that field;
            // BuildPopupLayout likewise assigns popupLayout before its Add.
            BuildLoadingLayout();

            BuildPopupLayout();
            loadingContainer.Children.Add(loadingLayout,
                                          new Rectangle(0, 0, 1, 1),
                                          AbsoluteLayoutFlags.All);

            loadingContainer.Children.Add(popupLayout,
                                          new Rectangle(0, 0, 1, 1),
                                          AbsoluteLayoutFlags.All);

            Content = loadingContainer;
        }

        /// <summary>
        /// Created by BuildScanQrCodeLayout and empty until the first barcode is shown.
        /// </summary>
        private CustomLabel voucherNameLb, voucherNumberLb;
        /// <summary>
        /// ShowQRCodeOrBarCodeImage tests this field for null to decide whether the barcode layer
        /// still has to be built.
        /// </summary>
        private ZXingBarcodeImageView img_Barcode;

        /// <summary>
        /// Builds the contents of scanQrCodeLayout once: a name label at the top, a centred stack
        /// holding the barcode image and number, and a close button near the bottom. The barcode
        /// sizes set here are replaced by ShowQRCodeOrBarCodeImage on every show.
        /// </summary>
        private void BuildScanQrCodeLayout()
        {
            var isUserOrUatFlag = false;
            string packageName = Helpers.Hardware.GetPackageName();

            // When the package name matches either listed name, the name label gets no horizontal
            // padding; any other package gets 16 on each side.
            if (packageName.Equals("com.example.wallet.uat") || packageName.Equals("com.example.wallet"))
            {
                isUserOrUatFlag = true;
            }

            voucherNameLb = new CustomLabel("ScanQRVoucherNameTitle", "CommonPage")
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(isUserOrUatFlag ? 0 : 16, 0),
            };
            // Position is proportional and the width is the full layer, while the height of 100 is
            // absolute.
            scanQrCodeLayout.Children.Add(voucherNameLb, new Rectangle(0.5, 0, 1, 100), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            int width = App.ScreenWidth;

            int height = App.Instance.appConfig.UsedVoucherDisplayVoucherNumberCodeHeight;

            var stackLayout = new CustomStackLayout()
            {
                Margin = new Thickness(20, 20 )
            };
            // Centred, full width and 80% of the layer's height. Its 20-unit margin on each side
            // is why ShowQRCodeOrBarCodeImage subtracts 40 from the view width.
            scanQrCodeLayout.Children.Add(stackLayout, new Rectangle(0.5, 0.5, 1, 0.8), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.SizeProportional);
            img_Barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingBarcodeImageView"
            };
            img_Barcode.BarcodeFormat = ZXing.BarcodeFormat.CODE_128;
            img_Barcode.BarcodeOptions.Width = width;
            img_Barcode.BarcodeOptions.Height = height;
            img_Barcode.BarcodeOptions.Margin = 0;// remove white space
            img_Barcode.BarcodeValue = "xxx"; //value
            stackLayout.Children.Add(img_Barcode);
            // Stays hidden until ShowQRCodeOrBarCodeImage sets a value.
            img_Barcode.IsVisible = false;

            // This label is created only to read its IsVisible, which decides whether the voucher
            // number shows under the barcode.
            CustomLabel voucherNumberInShowQrPage = new CustomLabel("VoucherNumberInShowQrPage", "VoucherDetailPage");

            voucherNumberLb = new CustomLabel("ScanQRVoucherNumber", "CommonPage")
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(16, 0),
            };
            stackLayout.Children.Add(voucherNumberLb);
            voucherNumberLb.IsVisible = voucherNumberInShowQrPage.IsVisible;

            var closeButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 800,
                HeightRequest = 50,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                Text = "Close",
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                Margin = new Thickness(16, 0)
            };
            // The configured CloseBtnText replaces the default caption only when it is non-empty.
            CustomLabel closeBtnText = new CustomLabel("CloseBtnText", "VoucherDetailPage");
            if (!String.IsNullOrEmpty(closeBtnText.Text))
            {
                closeButton.Text = closeBtnText.Text;
            }
            // The handler only calls the virtual hook, and the base hook does nothing. The layer
            // therefore stays up unless a subclass hides it, for example with HandleAction.
            closeButton.Clicked += (s, e) =>
            {
                OnShowQrCodeCloseAction();
            };
            // Centred at 96% of the layer's height with full proportional width and an absolute
            // height of 50.
            scanQrCodeLayout.Children.Add(closeButton, new Rectangle(0.5, 0.96, 1, 50), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        /// <summary>
        /// Override to react to the barcode close button; HandleAction is the base routine that
        /// slides the layer away.
        /// </summary>
        public virtual void OnShowQrCodeCloseAction()
        {

        }

        /// <summary>
        /// Slides the barcode layer down by its own height over 300 ms, then hides it and moves it
        /// back to its resting position so the next show starts in place. The 310 ms timer lets the
        /// 300 ms slide finish before the layer is hidden.
        /// </summary>
        public void HandleAction()
        {
            scanQrCodeLayout.TranslateTo(0, scanQrCodeLayout.Height, 300, Easing.CubicIn);

            Device.StartTimer(TimeSpan.FromMilliseconds(310), () =>
            {
                scanQrCodeLayout.IsVisible = false;
                // The reset runs while the layer is hidden, so the 100 ms move back is not seen.
                scanQrCodeLayout.TranslateTo(0, 0, 100, null);
                return false;
            });
        }

        /// <summary>
        /// Collapses a sheet to zero height at the bottom edge of confirmLayout over timeAnimation
        /// ms, then hides confirmLayout. Callers pass the same duration they used to open the
        /// sheet.
        /// </summary>
        public void AnimationHideConfirmLayout(Layout layout, uint timeAnimation)
        {
            // The target keeps x and width, puts the top at confirmLayout's bottom edge and sets
            // the height to 0.
            layout.LayoutTo(
               new Rectangle(layout.Bounds.X, confirmLayout.Height, layout.Width, 0)
               , timeAnimation, Easing.Linear);
            Device.StartTimer(TimeSpan.FromMilliseconds(timeAnimation), () =>
            {
                // A popup opened meanwhile has replaced this one and stays up.
                if (confirmLayout.Children.Contains(layout))
                    confirmLayout.IsVisible = false;
                return false;
            });
        }

        /// <summary>
        /// Resolves one piece from CreateConfirmContentLabel. A piece with no caret is returned as
        /// literal text, while a caret-marked piece names a SignupBody field. Example: ^FirstName^
        /// splits into an empty string, FirstName and an empty string, so index 1 selects
        /// FirstName; First Name: has no caret and comes back unchanged. Unknown keys give an empty
        /// string.
        /// </summary>
        private string GetValueSignUpField(SignupBody signupBody, string fieldName)
        {
            var fieldNames = fieldName.Split('^');
            if (fieldNames.Length < 2)
            {
                return fieldName;
            }
            // Trim tolerates spaces inside the braces: { Email } becomes ^ Email ^, whose middle
            // part trims to Email.
            switch (fieldNames[1].Trim())
            {
                case "Title":
                    return signupBody.Title;
                case "FirstName":
                    return signupBody.FirstName;
                case "LastName":
                    return signupBody.LastName;
                case "Dob":
                    return signupBody.DateOfBirthString;
                // Combined key: the country code and number are joined as a plus sign, code, space
                // and number, so code 1 and mobile 5550100 give +1 5550100.
                case "MobileCountryCode,Mobile":
                    return "+" + signupBody.MobileCountryCode + " " + signupBody.Mobile;
                case "Country":
                    return signupBody.Country;
                case "Email":
                    return signupBody.Email;
                case "GenderCode":
                    return signupBody.GenderCode;
                case "Address1":
                    return signupBody.Address1;
                case "Address4":
                    return signupBody.Address4;
                case "Address2":
                    return signupBody.Address2;
                case "Address3":
                    return signupBody.Address3;
                case "PromoCode":
                    return signupBody.PromoCode;
                case "PostalCode":
                    return signupBody.PostalCode;
                case "LanguagePreference":
                    return signupBody.LanguagePreference;
            }
            return "";
        }

        /// <summary>
        /// Maps two flags to FontAttributes: both true gives Bold|Italic, and neither gives None.
        /// </summary>
        private FontAttributes GetFontAttributes(bool isBold, bool isItalic)
        {
            if (isBold && isItalic)
            {
                return FontAttributes.Bold | FontAttributes.Italic;
            }
            if (isBold)
            {
                return FontAttributes.Bold;
            }
            if (isItalic)
            {
                return FontAttributes.Italic;
            }
            return FontAttributes.None;
        }

        /// <summary>
        /// Turns one line of the confirm template into a label with one span per piece. Braces are
        /// first rewritten with carets, so {FirstName} becomes {^FirstName^}, and the string is
        /// then split on braces so literal text and field keys alternate. Example: First Name:
        /// {FirstName} {LastName} yields First Name:, ^FirstName^, a space, ^LastName^ and an empty
        /// tail, each resolved by GetValueSignUpField.
        /// </summary>
        private Label CreateConfirmContentLabel(SignupBody signupBody, string text)
        {
            // Style source whose colour, size and font are copied into each span.
            CustomLabel label = new CustomLabel("ConfirmPopup_Content_label", pageId);
            text = text.Replace("{", "{^");
            text = text.Replace("}", "^}");
            string[] texts = text.Split(new Char[] { '{', '}' });
            if (texts.Length == 0)
            {
                label.Text = text;
            }
            else
            {
                // Second style source; its colour and size overwrite each span's after the span is
                // created.
                CustomLabel highlightContentLabel = new CustomLabel("ConfirmPopup_Hightlight_label", pageId);


                FormattedString fs = new FormattedString();
                foreach (string t in texts)
                {
                    Span span = new Span()
                    {
                        TextColor = label.TextColor,
                        FontSize = label.FontSize,
                        FontFamily = label.FontFamily
                    };
                    fs.Spans.Add(span);
                    string value = GetValueSignUpField(signupBody, t);
                    // Null field values become empty spans, so a missing field leaves a blank in
                    // its place.
                    span.Text = string.IsNullOrEmpty(value) ? "" : value;
                    span.TextColor = highlightContentLabel.TextColor;
                    span.FontSize = highlightContentLabel.FontSize;
                }


                label.FormattedText = fs;
            }
            return label;
        }

        #region Confirm-SignUp
        /// <summary>
        /// Shows the sign-up confirmation as a white sheet rising from the bottom of confirmLayout
        /// over a dimmed backdrop, with the content split on the pipe character into one formatted
        /// label per line. Confirm, the optional edit button and a tap on the transparent area
        /// above the sheet all start the hide animation. Taps are ignored until 155 ms after
        /// opening.
        /// </summary>
        protected void CreateConfirmSignUpLayout(ConfirmModel model)
        {
            // The opening animation, the closing animation and the input lock all use this 150 ms.
            uint timeAnimation = 150;
            // Space kept for the sheet when sizing the tap area: the backdrop target is
            // confirmLayout's height minus 230.
            int btnCreateH = 230;
            // Captured by every handler below and true until the timer clears it, which blocks
            // taps during the opening animation.
            bool isShow = true;
            // Clearing first drops any earlier sheet, so that sheet's pending hide finds it gone
            // and leaves this one visible.
            confirmLayout.Children.Clear();
            confirmLayout.BackgroundColor = Color.Transparent;
            confirmLayout.IsVisible = true;
            // The backdrop image and dim layer go in before the sheet, so the sheet draws over
            // them.
            BuildMainConfirmLayout();

            //Layer Bg
            StackLayout bg = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 0
            };
            // The height here is absolute, not proportional, and uses confirmLayout.Height as it
            // stands when the sheet is built.
            confirmLayout.Children.Add(bg, new Rectangle(0, 0, 1, confirmLayout.Height - btnCreateH),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            //Layer Main view
            StackLayout layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(16, 16, 16, 24)
            };
            // Anchored at the bottom (proportional y of 1) with full width and auto height.
            confirmLayout.Children.Add(layout, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            //Tittle
            Label lblTitle = new Label()
            {
                Text = model.Title.ToUpper(),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 17,
                FontAttributes = FontAttributes.Bold,
            };
            layout.Children.Add(lblTitle);
            //Content
            CustomStackLayout lblContentLayout = new CustomStackLayout()
            {
                Padding = new Thickness(0, 10, 0, 24),
            };
            layout.Children.Add(lblContentLayout);
            // Each pipe-separated part of the template becomes its own label.
            var ContentArr = model.Content.Split('|');
            foreach (string item in ContentArr)
            {
                lblContentLayout.Children.Add(CreateConfirmContentLabel(model.SignUpBody, item));
            }

            //Button
            CustomButton btnCreate = new CustomButton("SignInButton", "LoginPage")
            {
                Text = model.ConfirmText.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
            };

            layout.Children.Add(btnCreate);
            btnCreate.Clicked += (s, e) =>
            {
                if (isShow)
                {
                    return;
                }
                AnimationHideConfirmLayout(layout, timeAnimation);
                // Confirm runs only after the hide animation's duration, while the edit and
                // outside-tap actions below run at once.
                Device.StartTimer(TimeSpan.FromMilliseconds(timeAnimation), () =>
                {
                    model.ConfirmAction.Invoke(null);
                    return false;
                });
            };
            CustomButton btnEdit = null;
            // The edit button appears only when there is both a cancel action and a caption.
            if (model.CancelAction != null && !String.IsNullOrEmpty(model.CancelText))
            {

                btnEdit = new CustomButton("SignInButton", "LoginPage")
                {
                    Text = model.CancelText.ToUpper(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    BackgroundColor = Color.White,
                };

                layout.Children.Add(btnEdit);
                btnEdit.Clicked += (s, e) =>
                {
                    if (isShow)
                    {
                        return;
                    }
                    AnimationHideConfirmLayout(layout, timeAnimation);
                    model.CancelAction.Invoke(null);
                };
            }

            var outsideTouch = new TapGestureRecognizer();
            // Unlike CreateConfirmLayout, outside taps are always active here; they close the
            // sheet and run the cancel action if there is one.
            outsideTouch.Tapped += (s, e) =>
            {
                if (isShow)
                {
                    return;
                }
                AnimationHideConfirmLayout(layout, timeAnimation);
                if (model.CancelAction != null)
                {
                    model.CancelAction.Invoke(null);
                }
            };
            bg.GestureRecognizers.Add(outsideTouch);

            // Unlocks taps 5 ms after the 150 ms opening animation.
            Device.StartTimer(TimeSpan.FromMilliseconds(timeAnimation + 5), () =>
            {
                isShow = false;
                return false;
            });

            // The sheet height is the sum of the children's current heights plus padding: top
            // padding counted twice (2 × 16) and the content stack's 10 + 24, so 66 units beyond
            // the child heights.
            var labelTitleH = lblTitle.Height;
            var labelContentH = lblContentLayout.Height;
            var btnCreateHeight = btnCreate.Height;
            var btnEditHeight = btnEdit == null ? 0 : btnEdit.Height;
            var paddingHeight = layout.Padding;
            double setupH = labelTitleH + labelContentH + btnCreateHeight + paddingHeight.Top * 2 + lblContentLayout.Padding.Top
                + lblContentLayout.Padding.Bottom + btnEditHeight;
            // With energy saver on, the sheet takes its height directly with no animation.
            // Otherwise it grows from its current bounds to setupH, with its top at
            // confirmLayout.Height minus setupH.
            if (!(Battery.EnergySaverStatus == EnergySaverStatus.On))
                layout.LayoutTo(
                   new Rectangle(layout.Bounds.X, confirmLayout.Height - setupH, layout.Width, setupH)
                   , timeAnimation, Easing.Linear);
            else
                layout.HeightRequest = setupH;
        }
        #endregion

        #region Confirm-Full
        /// <summary>
        /// Generic confirm sheet with plain title and content text. It follows the same layout,
        /// lock and height rules as CreateConfirmSignUpLayout, except that outside taps act only
        /// when model.IsOutsideTouchable is set and the confirm action runs at once instead of
        /// after the animation.
        /// </summary>
        protected void CreateConfirmLayout(ConfirmModel model)
        {
            uint timeAnimation = 150;
            int btnCreateH = 230;
            bool isShow = true;

            confirmLayout.Children.Clear();
            confirmLayout.BackgroundColor = Color.Transparent;
            confirmLayout.IsVisible = true;
            BuildMainConfirmLayout();

            StackLayout bg = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 0
            };
            confirmLayout.Children.Add(bg, new Rectangle(0, 0, 1, confirmLayout.Height - btnCreateH),
                AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            StackLayout layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(16, 16, 16, 24)
            };
            confirmLayout.Children.Add(layout, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            var labelTitle = new CustomLabel()
            {
                Text = model.Title.ToUpper(),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontSize = 17
            };
            layout.Children.Add(labelTitle);

            // Content is shown as one plain label, so pipes and braces are not interpreted here.
            var labelContent = new CustomLabel()
            {
                Text = model.Content,
                TextColor = Color.FromHex("#323232"),
                FontSize = 17,
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
                Padding = new Thickness(0, 10, 0, 24),
            };
            layout.Children.Add(labelContent);

            var btnCreate = new CustomButton("SignInButton", "LoginPage")
            {
                Text = model.ConfirmText.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 46,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
            };
            layout.Children.Add(btnCreate);
            btnCreate.Clicked += (s, e) =>
            {
                if (isShow)
                {
                    return;
                }
                AnimationHideConfirmLayout(layout, timeAnimation);
                // ConfirmAction is called with a null-conditional, so a model without one just
                // closes the sheet.
                model.ConfirmAction?.Invoke(null);
            };
            CustomButton btnEdit = null;
            // ShowPopupMessage_V2 sets CancelAction only when its cancel callback is non-null, so
            // its default Cancel caption alone shows no button.
            if (model.CancelAction != null && !String.IsNullOrEmpty(model.CancelText))
            {
                btnEdit = new CustomButton("SignInButton", "LoginPage")
                {
                    Text = model.CancelText.ToUpper(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    BackgroundColor = Color.White,
                };
                layout.Children.Add(btnEdit);
                btnEdit.Clicked += (s, e) =>
                {
                    if (isShow)
                    {
                        return;
                    }
                    AnimationHideConfirmLayout(layout, timeAnimation);
                    model?.CancelAction.Invoke(null);
                };
            }
            // When false, the backdrop has no recognizer and taps outside the sheet do nothing, so
            // the sheet stays until a button is pressed.
            if (model.IsOutsideTouchable)
            {
                var outsideTouch = new TapGestureRecognizer();
                outsideTouch.Tapped += (s, e) =>
                {
                    if (isShow)
                    {
                        return;
                    }
                    AnimationHideConfirmLayout(layout, timeAnimation);
                    if (model.CancelAction != null)
                    {
                        model?.CancelAction.Invoke(null);
                    }
                };
                bg.GestureRecognizers.Add(outsideTouch);
            }

            Device.StartTimer(TimeSpan.FromMilliseconds(timeAnimation + 5), () =>
            {
                isShow = false;
                return false;
            });

            var labelTitleH = labelTitle.Height;
            var labelContentH = labelContent.Height;
            var btnCreateHeight = btnCreate.Height;
            var btnEditHeight = btnEdit == null ? 0 : btnEdit.Height;
            var paddingHeight = layout.Padding;
            // Same sum as the sign-up sheet, with the content label's own 10 + 24 padding in place
            // of the stack padding.
            double setupH = labelTitleH + labelContentH + btnCreateHeight + paddingHeight.Top * 2 + labelContent.Padding.Top
                + labelContent.Padding.Bottom + btnEditHeight;
            if (!(Battery.EnergySaverStatus == EnergySaverStatus.On))
                layout.LayoutTo(
                   new Rectangle(layout.Bounds.X, confirmLayout.Height - setupH, layout.Width, setupH)
                   , timeAnimation, Easing.Linear);
            else
                layout.HeightRequest = setupH;
        }
        #endregion

        /// <summary>
        /// Pushes onto the navigation stack of App.Instance.MainPage, not this page's own
        /// Navigation.
        /// </summary>
        public async Task OpenPageAsync(ContentPage page)
        {
            await App.Instance.MainPage.Navigation.PushAsync(page);
        }


        /// <summary>
        /// Adds the backdrop to confirmLayout: an optional config image, then a dim layer on top.
        /// The colour defaults to #000000 and both opacities to 0.8 when their config text is
        /// empty. Any exception, such as opacity text that float.Parse rejects, is swallowed, which
        /// can leave the backdrop partly built.
        /// </summary>
        private void BuildMainConfirmLayout()
        {
            try
            {
                //Layer Backgroud
                var loadingLayoutBgColor = new Wallet.Views.Custom.CustomLabel("LoadingBgColor", "CommonPage");
                var loadingLayoutBgOpacity = new Wallet.Views.Custom.CustomLabel("LoadingBgOpacity", "CommonPage");
                var bgImage = new Wallet.Views.Custom.CustomLabel("BgImage", "CommonPage");
                var bgImageOpacity = new Wallet.Views.Custom.CustomLabel("BgImageOpacity", "CommonPage");
                // The image is used only when the BgImage config label has text and is visible.
                if (!String.IsNullOrEmpty(bgImage.Text) && bgImage.IsVisible)
                {
                    var img = new CachedImage
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Opacity = String.IsNullOrEmpty(bgImageOpacity.Text) ? 0.8 : float.Parse(bgImageOpacity.Text, System.Globalization.CultureInfo.InvariantCulture),
                        Source = bgImage.Text,
                        Aspect = Aspect.AspectFill,
                    };
                    confirmLayout.Children.Add(img,
                                              new Rectangle(0.5, 0.5, 1, 1),
                                              AbsoluteLayoutFlags.All);
                }

                var fadeLoading = new Wallet.Views.Custom.CustomAbsoluteLayout("Loading_Layout", "CommonPage")
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex(String.IsNullOrEmpty(loadingLayoutBgColor.Text) ? "#000000" : loadingLayoutBgColor.Text),
                    Opacity = String.IsNullOrEmpty(loadingLayoutBgOpacity.Text) ? 0.8 : float.Parse(loadingLayoutBgOpacity.Text, System.Globalization.CultureInfo.InvariantCulture),
                };
                confirmLayout.Children.Add(fadeLoading,
                                              new Rectangle(0.5, 0.5, 1, 1),
                                              AbsoluteLayoutFlags.All);
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Builds the loading overlay once, with the same image and dim layers as the confirm
        /// backdrop plus a 40 × 40 spinner at 46% of the height and a text line at 54%. It has no
        /// try/catch, so an unparsable opacity string throws out of BuildUI.
        /// </summary>
        private void BuildLoadingLayout()
        {
            //Layer Backgroud
            var loadingLayoutBgColor = new Wallet.Views.Custom.CustomLabel("LoadingBgColor", "CommonPage");
            var loadingLayoutBgOpacity = new Wallet.Views.Custom.CustomLabel("LoadingBgOpacity", "CommonPage");
            var bgImage = new Wallet.Views.Custom.CustomLabel("BgImage", "CommonPage");
            var bgImageOpacity = new Wallet.Views.Custom.CustomLabel("BgImageOpacity", "CommonPage");
            var loadingTextColor = new Wallet.Views.Custom.CustomLabel("LoadingTextColor", "CommonPage");
            // Assigns the field that BuildUI adds right after this call; the overlay starts
            // hidden.
            loadingLayout = new Wallet.Views.Custom.CustomAbsoluteLayout("Loading_Layout", "CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                BackgroundColor = Color.Transparent,
            };
            if (!String.IsNullOrEmpty(bgImage.Text) && bgImage.IsVisible)
            {
                var img = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Opacity = String.IsNullOrEmpty(bgImageOpacity.Text) ? 0.8 : float.Parse(bgImageOpacity.Text, System.Globalization.CultureInfo.InvariantCulture),
                    Source = bgImage.Text,
                    Aspect = Aspect.AspectFill,
                };
                loadingLayout.Children.Add(img,
                                          new Rectangle(0.5, 0.5, 1, 1),
                                          AbsoluteLayoutFlags.All);
            }
            var fadeLoading = new Wallet.Views.Custom.CustomAbsoluteLayout("Loading_Layout", "CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(String.IsNullOrEmpty(loadingLayoutBgColor.Text) ? "#000000" : loadingLayoutBgColor.Text),
                Opacity = String.IsNullOrEmpty(loadingLayoutBgOpacity.Text) ? 0.8 : float.Parse(loadingLayoutBgOpacity.Text, System.Globalization.CultureInfo.InvariantCulture),
            };
            loadingLayout.Children.Add(fadeLoading,
                                          new Rectangle(0.5, 0.5, 1, 1),
                                          AbsoluteLayoutFlags.All);

            loadingIndicator = new ActivityIndicator
            {
                Color = Color.FromHex("#a8a8a8")
            };
            loadingLayout.Children.Add(loadingIndicator,
                                       new Rectangle(0.5, 0.46, 40, 40),
                                       AbsoluteLayoutFlags.PositionProportional);

            // When LoadingTextColor is set, its text replaces white as the caption colour.
            loadingLabel = new CustomLabel()
            {
                Text = "Loading...",
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = String.IsNullOrEmpty(loadingTextColor.Text) ? Color.White : Color.FromHex(loadingTextColor.Text),
            };
            loadingLayout.Children.Add(loadingLabel,
                                       new Rectangle(0.5, 0.54, 1, 40),
                                       AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        /// <summary>
        /// Popup buttons share one style and a minimum width of buttonMinimumWidth.
        /// </summary>
        private CustomButton CreatePopupButton(string text)
        {
            return new CustomButton("PopupButton", "CommonPage")
            {
                Text = text,
                MinimumWidthRequest = buttonMinimumWidth,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }

        /// <summary>
        /// Builds the centred message popup: a frame holding a stack of title, message and button
        /// row, over a full-page tinted layer. ShowPopupMessage relies on that stack holding three
        /// children, with the message slot at index 1.
        /// </summary>
        private void BuildPopupLayout()
        {
            Frame contentView = new Frame()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 5,
                CornerRadius = 5,
                Margin = new Thickness(20, 20)
            };

            contentLayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 30,
                Padding = new Thickness(10, 15, 10, 10),
                Spacing = 20
            };

            titleLabel = new CustomLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Black,
                IsVisible = false
            };

            messageLabel = new CustomLabel()
            {
                Text = "Loading...",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 14,
                Margin = new Thickness(0, 0, 0, 0),
                TextColor = Color.Black
            };

            // Only OK is placed now; ShowPopupMessage adds Cancel per call when a cancel callback
            // is given.
            messageOKButton = CreatePopupButton("OK");
            messageCancelButton = CreatePopupButton("Cancel");

            buttonArea = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5
            };
            buttonArea.Children.Add(messageOKButton);

            // Handlers are attached once, and per-call behaviour comes from the callback fields
            // that ShowPopupMessage sets.
            messageOKButton.Clicked += MessageOKButton_Clicked;
            messageCancelButton.Clicked += MessageCancelButton_Clicked;

            contentLayout.Children.Add(titleLabel);
            contentLayout.Children.Add(messageLabel);
            contentLayout.Children.Add(buttonArea);

            contentView.Content = contentLayout;
            popupLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                IsVisible = false,
                BackgroundColor = Color.FromHex("b0000000")
            };
            popupLayout.Children.Add(contentView);
        }

        /// <summary>
        /// Keeps IsShowingPopup equal to the popup's visibility.
        /// </summary>
        private void SetStatePopup(bool show)
        {
            popupLayout.IsVisible = show;
            IsShowingPopup = show;
        }

        /// <summary>
        /// The popup is hidden before the callback runs, so a callback that opens another popup
        /// leaves that one visible.
        /// </summary>
        private void MessageOKButton_Clicked(object sender, EventArgs e)
        {
            SetStatePopup(false);
            if (callbackOKButton != null)
            {
                callbackOKButton();
            }
        }

        private void MessageCancelButton_Clicked(object sender, EventArgs e)
        {
            SetStatePopup(false);
            if (callbackCancelButton != null)
            {
                callbackCancelButton();
            }
        }

        /// <summary>
        /// Set by ShowLoadingScreen and matches whether the loading overlay is visible.
        /// </summary>
        public bool IsProgress { get; set; }
        /// <summary>
        /// Set only by SetStatePopup; the bottom confirm sheets do not change it.
        /// </summary>
        public bool IsShowingPopup { get; set; }

        StackLayout popupLayout;
        StackLayout contentLayout;
        StackLayout buttonArea;
        Label messageLabel, titleLabel;
        CustomButton messageOKButton, messageCancelButton;
        /// <summary>
        /// Each ShowPopupMessage call replaces these callbacks; null means the button only closes
        /// the popup.
        /// </summary>
        Action callbackOKButton;
        Action callbackCancelButton;
        /// <summary>
        /// Created on the first message over 300 characters and reused afterwards.
        /// </summary>
        ScrollView scrollView;
        protected CustomAbsoluteLayout loadingLayout;
        protected Label loadingLabel;
        protected ActivityIndicator loadingIndicator;

        /// <summary>
        /// Returns quietly if BuildLoadingLayout has not run. The caption is replaced by message,
        /// so a call with no message shows the spinner with an empty caption instead of the initial
        /// Loading... text.
        /// </summary>
        public void ShowLoadingScreen(bool show, string message = null)
        {
            if (loadingIndicator == null)
                return;

            loadingIndicator.IsRunning = show;
            loadingLayout.IsVisible = show;
            loadingLabel.Text = message;

            IsProgress = show;
        }

        /// <summary>
        /// Builds the barcode layer on first use, then shows content as a QR code or a CODE_128
        /// barcode, with the voucher name in capitals above and the raw content underneath.
        /// voucherName must not be null because ToUpper is called on it.
        /// </summary>
        public void ShowQRCodeOrBarCodeImage(bool isShowQRCode, string content, string voucherName)
        {
            if (img_Barcode == null)
                BuildScanQrCodeLayout();

            scanQrCodeLayout.IsVisible = true;
            img_Barcode.IsVisible = true;
            img_Barcode.BarcodeValue = content; //value

            // 40 matches the stack's 20-unit margin on each side, so a 400-wide view gives a
            // 360-wide code; the height comes from appConfig.
            int width = (int)App.Instance.ViewWidth - 40;
            int height = App.Instance.appConfig.UsedVoucherDisplayVoucherNumberCodeHeight;

            img_Barcode.BarcodeOptions.Width = width;
            img_Barcode.BarcodeOptions.Height = height;
            img_Barcode.WidthRequest = width;
            img_Barcode.HeightRequest = height;
            img_Barcode.HorizontalOptions = LayoutOptions.CenterAndExpand;
            img_Barcode.VerticalOptions = LayoutOptions.CenterAndExpand;
            if (isShowQRCode)
            {
                img_Barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            }
            else
            {
                img_Barcode.BarcodeFormat = ZXing.BarcodeFormat.CODE_128;
            }

            voucherNameLb.Text = voucherName.ToUpper();
            voucherNumberLb.Text = content;
        }

        /// <summary>
        /// Reads the text of the config label controlID, falling back to defValue when that text is
        /// null or empty.
        /// </summary>
        private string getValue(string controlID, string pageID, string defValue)
        {

            CustomLabel customLabel = new CustomLabel(controlID, pageId);
            if (customLabel == null || string.IsNullOrEmpty(customLabel.Text))
            {
                return defValue;
            }
            return customLabel.Text;
        }
        /// <summary>
        /// An empty config returns defValue; text that is not a whole number makes int.Parse throw.
        /// </summary>
        private int getInteger(string controlID, string pageID, int defValue)
        {
            return int.Parse(getValue(controlID, pageId, defValue.ToString()));
        }
        /// <summary>
        /// Returns defValue when the label has no text; otherwise the label's own IsVisible
        /// decides.
        /// </summary>
        private bool isVisible(string controlID, string pageID, bool defValue)
        {
            CustomLabel customLabel = new CustomLabel(controlID, pageId);
            if (customLabel == null || string.IsNullOrEmpty(customLabel.Text))
            {
                return defValue;
            }
            return customLabel.IsVisible;
        }


        /// <summary>
        /// Builds the sign-up confirmation from config, with built-in defaults. The content
        /// template puts a pipe between lines and braces around SignupBody keys, which
        /// CreateConfirmContentLabel resolves. The confirm callback is optional, and the edit
        /// button appears only when callbackCancel is given.
        /// </summary>
        public virtual void ShowPopupMessage_ConfirmSignUp(SignupBody signupBody, Action callbackOK = null, Action callbackCancel = null)
        {
            string content = getValue("ConfirmPopup_Body", pageId, "First Name: {FirstName} {LastName}|Last Name: {LastName}|Mobile Number: {MobileCountryCode,Mobile}|Email Address: {Email}|DOB: {Dob}|Registration Country: {Country}");
            ConfirmModel info = new ConfirmModel()
            {
                Title = getValue("ConfirmPopup_Title", pageId, "SignUp Confirmation"),
                Content = content,
                ConfirmText = getValue("ConfirmPopup_ConfirmText", pageId, "Confirm"),
                CancelText = getValue("ConfirmPopup_EditText", pageId, "Edit"),
                SignUpBody = signupBody,
            };

            // The wrapper adapts the plain Action to the model's one-argument delegate, which the
            // sheet invokes with null.
            info.ConfirmAction += (obj) =>
            {
                if (callbackOK != null)
                {
                    callbackOK();
                }
            };
            if (callbackCancel != null)
            {
                info.CancelAction += (obj) =>
                {
                    callbackCancel();
                };
            }

            CreateConfirmSignUpLayout(info);
        }

        /// <summary>
        /// Opens a full-height sheet with a web view at the configured Apple sign-in URL. When a
        /// navigation reaches a URL ending in login/callback that is not the start URL, the sheet
        /// closes and the non-empty result of the page's getIDToken() script is passed to action.
        /// Closing with the icon calls nothing.
        /// </summary>
        public void ShowPopup_SignInWithApple(Action<string> action)
        {
            string apple_url = App.Instance.appConfig.ExternalLoginType.AppleUrl;

            uint timeAnimation = 250;
            confirmLayout.Children.Clear();
            confirmLayout.BackgroundColor = Color.Transparent;
            confirmLayout.IsVisible = true;
            BuildMainConfirmLayout();

            StackLayout layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };
            // The size is proportional (1,1) and anchored to the bottom, so the sheet covers the
            // whole layer.
            confirmLayout.Children.Add(layout, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.SizeProportional);

            // The top margin is 5 on Android and 45 on other platforms.
            var iconClose = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("close_btn.png"),
                WidthRequest = 26,
                HeightRequest = 26,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, Device.RuntimePlatform == Device.Android ? 5 : 45, 5, 5)
            };
      
            layout.Children.Add(iconClose);
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // The icon is hidden at once, before the 250 ms hide animation ends.
                iconClose.IsVisible = false;
                AnimationHideConfirmLayout(layout, timeAnimation);
            };
            iconClose.GestureRecognizers.Add(tapGestureRecognizer);

            MyHybridWebView webView = new MyHybridWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            layout.Children.Add(webView);
            webView.Navigated += async (s, e) =>
            {
                try
                {
                    // Comparing with apple_url stops a start URL that itself ends in
                    // login/callback from closing the sheet.
                    if (e.Url.EndsWith("login/callback") && !e.Url.Equals(apple_url))
                    {
                        AnimationHideConfirmLayout(layout, timeAnimation);
                        // The script runs after the web view reaches the callback page. A null or
                        // empty result, or a failure caught below, leaves action uncalled.
                        string idToken = await webView.EvaluateJavaScriptAsync("getIDToken();");
                        if (!string.IsNullOrEmpty(idToken) && action != null)
                            action(idToken);
                    }
                }
                catch (Exception) { }
            };

            if (!(Battery.EnergySaverStatus == EnergySaverStatus.On))
                layout.LayoutTo(
                    new Rectangle(layout.Bounds.X, 0, layout.Width, confirmLayout.Height)
                    , timeAnimation, Easing.CubicIn);
            else
                layout.HeightRequest = confirmLayout.Height;
            // Source is set last, after the Navigated handler is attached, so the first navigation
            // is seen.
            webView.Source = apple_url;
        }

        /// <summary>
        /// Wraps a message in a ConfirmModel for CreateConfirmLayout. An empty title becomes empty
        /// text, and empty OK or Cancel captions fall back to Message.OK and Message.Cancel.
        /// isOutsideTouchable decides whether a tap outside the sheet closes it.
        /// </summary>
        public virtual void ShowPopupMessage_V2(string message, Action callbackOK = null, Action callbackCancel = null
           , string OK = "", string Cancel = "", string title = null, bool isOutsideTouchable = true)
        {
            ConfirmModel info = new ConfirmModel()
            {
                Title = String.IsNullOrEmpty(title) ? "" : title.ToUpper(),
                Content = message,
                ConfirmText = String.IsNullOrEmpty(OK) ? Message.OK : OK,
                CancelText = String.IsNullOrEmpty(Cancel) ? Message.Cancel : Cancel,
                IsOutsideTouchable = isOutsideTouchable,
            };

            info.ConfirmAction += (obj) =>
            {
                if (callbackOK != null)
                {
                    callbackOK();
                }
            };
            if (callbackCancel != null)
            {
                info.CancelAction += (obj) =>
                {
                    callbackCancel();
                };
            }
            CreateConfirmLayout(info);
        }

        /// <summary>
        /// Shows the centred popup instead of a bottom sheet. The message slot in contentLayout, at
        /// index 1 between title and buttons, holds either the label itself or, for messages over
        /// 300 characters, a ScrollView wrapping it. Cancel appears only when callbackCancel is
        /// non-null, and each call replaces the stored callbacks.
        /// </summary>
        public virtual void ShowPopupMessage(string message, Action callbackOK = null, Action callbackCancel = null
            , string OK = "", string Cancel = "", string title = null)
        {
            if (string.IsNullOrEmpty(OK))
            {
                OK = Message.OK;
            }
            if (string.IsNullOrEmpty(Cancel))
            {
                Cancel = Message.Cancel;
            }
            // A null, empty or whitespace title hides the title label.
            if (!String.IsNullOrEmpty(title) && !String.IsNullOrWhiteSpace(title))
            {
                titleLabel.IsVisible = true;
                titleLabel.Text = title;
            }
            else
            {
                titleLabel.IsVisible = false;
            }

            // A null message has no length and takes the short path below.
            if (message?.Length > 300)
            {
                // Detaches the label if it sits directly in contentLayout; if it is already inside
                // the ScrollView, this Remove finds nothing.
                if (messageLabel.Parent != null)
                {
                    contentLayout.Children.Remove(messageLabel);
                }
                int height = 300;
                if (scrollView == null)
                {
                    scrollView = new ScrollView();
                }
                // The height grows with length up to 300: 500 characters give 200, and 1000
                // characters would give 400 but are capped at 300.
                scrollView.HeightRequest = Math.Min(message.Length / 2.5, height);
                scrollView.Content = messageLabel;
                scrollView.ForceLayout();
                // Fewer than three children means the message slot is empty. When the ScrollView
                // is already there, the count is three and nothing is inserted.
                if (contentLayout.Children.Count < 3)
                {
                    contentLayout.Children.Insert(1, scrollView);
                }
            }
            else
            {
                // After a long message, the label is released from the ScrollView and the
                // ScrollView is removed, so the slot empties and the insert below puts the label
                // back.
                if (scrollView?.Parent != null)
                {
                    scrollView.Content = null;
                    contentLayout.Children.Remove(scrollView);
                }
                if (contentLayout.Children.Count < 3)
                {
                    contentLayout.Children.Insert(1, messageLabel);
                }
            }

            SetStatePopup(true);
                
            messageLabel.Text = message;

            // Cancel is removed every time and added back at the end only when a cancel callback
            // is given, so it never lingers from an earlier call.
            buttonArea.Children.Remove(messageCancelButton);

            callbackOKButton = callbackOK;

            callbackCancelButton = callbackCancel;
            if (!String.IsNullOrWhiteSpace(OK)) { messageOKButton.Text = OK; }

            // On iOS, captions that are exactly OK or Cancel get a fixed width of
            // buttonMinimumWidth.
            if ("iOS".Equals(Device.RuntimePlatform) && "OK".Equals(OK))
            {
                messageOKButton.WidthRequest = buttonMinimumWidth;
            }

            if (!String.IsNullOrWhiteSpace(Cancel)) { messageCancelButton.Text = Cancel; }

            if ("iOS".Equals(Device.RuntimePlatform) && "Cancel".Equals(Cancel))
            {
                messageCancelButton.WidthRequest = buttonMinimumWidth;
            }

            if (callbackCancel != null)
            {
                buttonArea.Children.Add(messageCancelButton);
            }
        }

        /// <summary>
        /// Shows an error as a bottom sheet; a null error shows nothing. Code 9 shows
        /// Message.TokenExpired and code 3 shows the error's own message. In both cases an outside
        /// tap cannot dismiss the sheet, and OK shows the loading overlay, clears session data,
        /// switches to the logged-out home and opens login. Any other code shows its message with a
        /// single button.
        /// </summary>
        public virtual void DisplayLoadError(Error error)
        {
            string message = Message.ErrorOccured;

            if (error != null)
            {
                if (error.ErrorCode == 9)
                {
                    message = Message.TokenExpired;
                    ShowPopupMessage_V2(message, async () =>
                    {
                        // Order: overlay on, session cleared, switch to the logged-out home
                        // awaited, then login shown.
                        ShowLoadingScreen(true);
                        App.Instance.AppSettings.ClearSessionData();
                        await App.Instance.ShowHomeLoggedOutAsync();
                        App.Instance.ShowLogin(false);
                    }, isOutsideTouchable: false);
                }
                else if (error.ErrorCode == 3)
                {
                    ShowPopupMessage_V2(error.Message, async () =>
                    {
                        ShowLoadingScreen(true);
                        App.Instance.AppSettings.ClearSessionData();
                        await App.Instance.ShowHomeLoggedOutAsync();
                        App.Instance.ShowLogin(false);
                    }, isOutsideTouchable: false);
                }
                else
                {
                    message = error.Message;

                    string button = Message.OK;
                    // When the message equals Message.NetworkIssue, the only button reads
                    // Message.TryAgain; with no callbacks it just closes the sheet. error.Message
                    // must not be null here, since Equals is called on it.
                    if (message.Equals(Message.NetworkIssue))
                        button = Message.TryAgain;
                    ShowPopupMessage_V2(message, null, null, button, isOutsideTouchable: true);
                }
            }
        }
    }
}
