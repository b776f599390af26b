/*
 * Shows the last sign-up step, where the user picks interests and then creates the account. The
 * interests come from App.Instance.SignUpContent, all start checked, and appear as a two-column
 * grid of image tiles. Each tile has a transparent button on top that toggles the interest's
 * Checked flag and its border. The "create account" footer button and the header's "do it later"
 * label both go through onNextBtnClicked. That path copies the interest list and a platform
 * location code into App.Instance.SignupBody, then calls viewModel.SignupAsync. EnableConfirmPopup
 * and ShowConfirmPopup decide whether a confirmation popup is shown and connect its confirm action
 * to viewModel.ConfirmSignUpAsync.
 */
using FFImageLoading;
using FFImageLoading.Transformations;
using System;
using System.Collections.Generic;
using Wallet.Models.Network.Requests;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.ViewModels;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using System.Threading.Tasks;
using Xamarin.Forms;
using Refit;
using ZXing.QrCode;

namespace Wallet.Scenes.NewSignUp
{
    public class SignUpPageStep3 : BaseContentPage<INewSignUpView, NewSignUpViewModel>, INewSignUpView, IHeaderBasePageView
    {
        private SimpleHeader header;
        public static bool ShouldBePushed;
        
        protected override string pageId => "LoginPage";

        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;
        private CustomButton footerBtn;

        private IList<Interest> interests = new List<Interest>();

        /// <summary>
        /// Returns true after running the header's BackCommand, if any, so the platform's default
        /// back handling does not run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            header.BackCommand?.Execute(null);
            return true;
        }

        /// <summary>
        /// Sets the root to null and builds a new tree from scratch on every call.
        /// </summary>
        public override void BuildMainContainer()
        {
            mainContainerLayout = null;
            BuildContentContainer();
        }

        /// <summary>
        /// Awaits the app config first, so the rebuilt controls are created after the config has
        /// loaded.
        /// </summary>
        async private Task ReloadUIAsync()
        {
            await App.Instance.GetAppConfigAsync(null);
            mainContainerLayout = null;

            this.BuildMainContainer();
        }

        public override INewSignUpView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// The header pops the page when its command runs. The "do it later" label is placed inside
        /// the header at 95% across and vertically centered.
        /// </summary>
        private void BuildHeader()
        {
            header = new SimpleHeader("Header", pageId, new Command(() => { App.Instance.MainPage.Navigation.PopAsync();  }), true);
            mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);

            var lbl_step2 = new CustomLabel("DoItLater_Text", "SignUpWizardPage") {FontSize= 14, TextDecorations = TextDecorations.Underline};
            header.Children.Add(lbl_step2, new Rectangle(0.95, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);

            TapGestureRecognizer doItLater_Recognizer = new TapGestureRecognizer();
            // "Do it later" marks every interest as checked and then continues exactly like
            // "create account", so skipping the step still submits the full list. The `??` gives
            // an empty list to loop over when interests is null.
            doItLater_Recognizer.Tapped += async (s, e) =>
            {
                await TapManager.GetInstance().AllowOneAsync(async () =>
                {
                    foreach(var interest in interests ?? new List<Interest>()){
                        interest.Checked = true;
                    }
                    await onNextBtnClicked();
                });
            };
            lbl_step2.GestureRecognizers.Add(doItLater_Recognizer);
        }
        
        private void BuildUI_WithNoHeaderLayout()
        {
            // adjust padding according to device screen width
            var hzMainPadding = App.ScreenWidth < 375 ? 5 : 30;

            containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(hzMainPadding, 10, hzMainPadding, 10),
                Spacing = 30
            };

            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);
            mainContainerLayout.BackgroundColor = Color.White;

            var lbl_title = new CustomLabel("TitleStep3_Text", "SignUpWizardPage")
            {
                FontSize = 24,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
            };
            containerLayout.Children.Add(lbl_title);

            createBody_UI();
        }

        #region override method
        protected override void OnAppearing()
        {
            MyAnalyticsManager.TrackingPage("SignUpWizardPage");
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Builds a CustomLabel for the given id under "SignupPage" and returns its Text when that
        /// text is not empty. An empty text or any exception returns defaultVal instead.
        /// </summary>
        private string getStringVal(string controlID, string defaultVal)
        {
            var control = new CustomLabel(controlID, "SignupPage");
            try
            {
                if (!string.IsNullOrEmpty(control.Text))
                {
                    return control.Text;
                }
            }
            catch (Exception ex) { }

            return defaultVal;
        }

        /// <summary>
        /// Parses the configured string as an int. If the text is missing, getStringVal returns the
        /// default's own digits; if the text does not parse, the catch returns defaultVal. For
        /// example, "abc" gives 310 for InterestAreaHeight.
        /// </summary>
        private int getIntVal(string controlID, int defaultVal)
        {
            try
            {
                return int.Parse(getStringVal(controlID, defaultVal.ToString()));
            }
            catch (Exception ex) { }
            return defaultVal;
        }
        #endregion

        private void createBody_UI()
        {
            // The selected-border color and the scroll area's height can both be configured. Their
            // defaults are #ff0000 and 310.
            Color selectedBorderColor = Color.FromHex(getStringVal("InterestSelectedItemBorderColor", "#ff0000"));
            int interestAreaHeight = getIntVal("InterestAreaHeight", 310);

            var bodyLayout = new CustomStackLayout()
            {
                Spacing = 22,
                Padding = new Thickness(0, 20)
            };
            containerLayout.Children.Add(bodyLayout);

            var lbl_title2 = new CustomLabel("ChooseInterest_Text", "SignUpWizardPage")
            {
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"), 
             };
            bodyLayout.Children.Add(lbl_title2);

            // This keeps the list object from SignUpContent itself. Every toggle below changes
            // those shared Interest objects, and CreateSignUpAccountAsync later sends the same
            // list.
            interests = App.Instance.SignUpContent?.Interests;
            if (interests != null)
            {
                // Every interest starts selected, so the user only has to untick the ones they
                // don't want.
                for (int i = 0; i < interests.Count; i++)
                {
                    interests[i].Checked = true;
                }
            }

            var scrollInterestGridHolder = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = interestAreaHeight,
            };
            bodyLayout.Children.Add(scrollInterestGridHolder);

            var interestGrid = new Grid
            {
                RowSpacing = 5,
                ColumnSpacing = 5,
            };
            interestGrid.ColumnDefinitions.Add(new ColumnDefinition { });
            interestGrid.ColumnDefinitions.Add(new ColumnDefinition { });

            // With no interests, the method returns before the grid becomes the scroll view's
            // content, so the scroll area stays empty.
            if (interests == null)
            {
                return;
            }
            
            // The number of rows is Count / 2 using integer division. For example, 5 interests
            // give 2 rows.
            var RowCount = interests.Count / 2;
            for (int i = 0; i < RowCount; i++)
            {
                interestGrid.RowDefinitions.Add(new RowDefinition { });
            }

            // // expand layout to fit the height when there are not enoung images
            if (RowCount < 2)
            {
                scrollInterestGridHolder.HeightRequest = 155;
            }

            scrollInterestGridHolder.Content = interestGrid;
            for (int i = 0; i < interests.Count; i++)
            {
                // Children.Add takes the column first and then the row. So item i goes in column i
                // % 2 and row i / 2; for example, item 3 goes to column 1, row 1.
                var columnIdx = i / 2;
                var rowIdx = i % 2;

                var itemHolder = new CustomAbsoluteLayout()
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    HeightRequest = 150,
                    TabIndex = i
                };
                interestGrid.Children.Add(itemHolder,rowIdx,  columnIdx);


                var itemImage = new Image()
                {
                    Aspect = Aspect.Fill,
                    Source = interests[i].ImageUrl,
                    HeightRequest = 150,
                    BackgroundColor = Color.FromHex("#ECECEC"),
                    TabIndex = i
                };

                itemHolder.Children.Add(itemImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);


                // TabIndex holds the item's index, which lets the click handler find its Interest
                // in the list. The button covers the whole tile, so tapping anywhere on the image
                // toggles the interest.
                var itemText = new CustomButton()
                {
                    HeightRequest = 150,
                    BackgroundColor = Color.Transparent,
                    TabIndex = i,
                    Text = interests[i].DisplayText.ToUpper(),
                    FontSize = 16,
                    TextColor = string.IsNullOrEmpty(interests[i].TextColor)? Color.Black: Color.FromHex(interests[i].TextColor)
                };
                // The click flips Checked. A selected interest gets a 1.5-wide border in
                // selectedBorderColor; an unselected one has no border.
                itemText.Clicked += (s, e) =>
                {
                    var btn = (CustomButton)s;
                    int tabIndex = btn.TabIndex;
                    var interest = interests[tabIndex];
                    if (interest.Checked == true) {
                        interest.Checked = false;
                        btn.BorderColor = Color.Transparent;
                        btn.BorderWidth = 0;
                    } else {
                        interest.Checked = true;
                        btn.BorderColor = selectedBorderColor;
                        btn.BorderWidth = 1.5;
                    }
                };

                itemHolder.Children.Add(itemText, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

                // Sets the starting border from Checked, using the same rule as the click handler.
                if (interests[i].Checked == false)
                {
                    itemText.BorderColor = Color.Transparent;
                    itemText.BorderWidth = 0;
                } else {
                    itemText.BorderColor = selectedBorderColor;
                    itemText.BorderWidth = 1.5;
                }
            }
        }

        private void createLoginWithExsitingAccount_UI()
        {
            // Same padding rule as the body: 5 on screens narrower than 375, otherwise 30.
            var hzMainPadding = App.ScreenWidth < 375 ? 5 : 30;

            layoutFooter = new CustomStackLayout()
            {
                Padding = new Thickness(hzMainPadding, 0, hzMainPadding, 20)
            };
            // The footer is centered horizontally at 97% of the page height, spans the full width,
            // and is one header height tall.
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.97, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            footerBtn = new CustomButton("SignInButton", pageId)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = "CREATE ACCOUNT",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
            };
            footerBtn.Clicked += async (s, e) => {
                await onNextBtnClicked();
            };
            layoutFooter.Children.Add(footerBtn);

            // When the label for "CreateAccount_Button" has non-empty text, the button copies that
            // label's visibility and text. This replaces the hard-coded "CREATE ACCOUNT".
            var CreateAccount_ButtonControl = new CustomLabel("CreateAccount_Button", "SignUpWizardPage");
            if (CreateAccount_ButtonControl != null && !String.IsNullOrEmpty(CreateAccount_ButtonControl.Text))
            {
                footerBtn.IsVisible = CreateAccount_ButtonControl.IsVisible;
                footerBtn.Text = CreateAccount_ButtonControl.Text;
            }
        }

        async private Task onNextBtnClicked(){
            await CreateSignUpAccountAsync();
        }

        /// <summary>
        /// Copies the interest list, with its Checked flags, into the shared SignupBody and then
        /// calls the view model's sign-up.
        /// </summary>
        async private Task CreateSignUpAccountAsync()
        {
            App.Instance.SignupBody.Interests = interests;
            // The location code is "LANDROID" on Android and "LIPHONE" on every other platform.
            App.Instance.SignupBody.LocationCode = Device.RuntimePlatform == Device.Android ? "LANDROID" : "LIPHONE";
            await viewModel.SignupAsync();
        }

        /// <summary>
        /// The root has to exist before the builders add to it. The footer is added last, so it is
        /// drawn above the body container.
        /// </summary>
        protected void BuildContentContainer()
        {
            BindingContext = this;
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            BuildHeader();
            BuildUI_WithNoHeaderLayout();

            createLoginWithExsitingAccount_UI();
        }

        #region  IBaseView Interface

        public void ShowWebView(string url, string title = null) => throw new NotImplementedException();

        public void SetBorder(View view) => throw new NotImplementedException();

        public void UpdateTabBarLayout() => throw new NotImplementedException();

        public void UpdateUI_NumberUnreadMsg() => throw new NotImplementedException();

        /// <summary>
        /// The confirmation popup is enabled only when the label built for "ConfirmPopup_Enable"
        /// under this page's id is visible.
        /// </summary>
        public bool EnableConfirmPopup()
        {
            var popupCtrl = new CustomLabel("ConfirmPopup_Enable", pageId);
            if (popupCtrl == null)
            {
                return false;
            }
            return popupCtrl.IsVisible;
        }
        /// <summary>
        /// Confirming runs viewModel.ConfirmSignUpAsync. Dismissing runs an empty action, so the
        /// user simply stays on this page.
        /// </summary>
        public void ShowConfirmPopup(SignupBody signupBody)
        {
            ShowPopupMessage_ConfirmSignUp(signupBody, async () => {
                await viewModel.ConfirmSignUpAsync();
            }, () => {
				// just dismiss, do nothing
            });
        }
        #endregion

    }
}
