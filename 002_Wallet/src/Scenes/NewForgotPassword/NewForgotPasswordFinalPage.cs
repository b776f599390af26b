/*
 * Builds the last forgot-password screen. It shows a message that names the email address the
 * reset was sent to, with one support phrase highlighted, and a footer with a retry button and a
 * back-to-login button. BuildContentContainer creates the absolute layout first and then fills it
 * with the message block and the footer, so both builders need mainContainerLayout to exist
 * already. A default text is replaced whenever a CustomLabel for the matching key yields non-empty
 * text. A tap on the message opens a prefilled feedback page, retry passes through the ReCaptcha
 * manager to the view model, and back-to-login goes straight to the view model.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views;
using Wallet.ViewModels;
using Wallet.Utils;
using Wallet.Scenes.Login;
using MenuItem = Wallet.Models.MenuItem;

namespace Wallet.Scenes.NewForgotPassword
{
	public class NewForgotPasswordFinalPage : BaseContentPage<INewForgotPasswordView, NewForgotPasswordViewModel>, INewForgotPasswordView
	{
        protected override string pageId
        {
            get
            {
                return "LoginPage";
            }
        }

		public static bool ShouldBePushed = false;

		CustomStackLayout containerLayout;
		CustomStackLayout layoutFooter;

		/// <summary>
		/// Returning true marks the hardware back press as handled, so the back button never leaves
		/// this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		/// <summary>
		/// Drops the old layout reference and rebuilds the whole tree; BuildContentContainer
		/// assigns the new layout.
		/// </summary>
		public override void BuildMainContainer()
		{
			mainContainerLayout = null;
			BuildContentContainer();
		}


		/// <summary>
		/// Awaits GetAppConfigAsync before rebuilding, so the rebuild starts only after that call
		/// has completed.
		/// </summary>
		async Task ReloadUIAsync()
		{
			await App.Instance.GetAppConfigAsync(null);
			mainContainerLayout = null;
			BuildMainContainer();
		}

		public override INewForgotPasswordView GetMvvmView()
		{
			return this;
		}


     
		void BuildUI_WithNoHeaderLayout()
		{
			// Screens narrower than 375 units get 5 units of side padding, and wider ones get 30.
			int paddingChanged = App.ScreenWidth < 375 ? 5 : 30;
			containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(paddingChanged, 0, paddingChanged, 20),
				Spacing = 22
			};

			// Placed at y = SimpleHeader.FixedHeight with full proportional width and automatic
			// height, which leaves a header-sized gap above even though this page builds no
			// header.
			mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

			mainContainerLayout.BackgroundColor = Color.White;

            Label lblCheckYourInbox = new Label
			{
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				LineHeight = 1.2
			};

			containerLayout.Children.Add(lblCheckYourInbox);
			// Fallback wording. {0} receives the email address, and the highlighted phrase must
			// appear verbatim for it to be styled.
			string textTitle = "We sent an email to \n{0}\n so you can pick your new password.\n\nDidn't get the email ? You may try again or contact our Customer Support Team";
            string HighLightContent_Text = "Customer Support Team";
            var myLabel = new CustomLabel("Content_Text", "ForgotPasswordOptionsPage");
            if(myLabel != null && !string.IsNullOrEmpty(myLabel.Text)){
                textTitle = myLabel.Text;
            }

            var myLabel2 = new CustomLabel("HighLightContent_Text", "ForgotPasswordOptionsPage");
            if (myLabel2 != null && !string.IsNullOrEmpty(myLabel2.Text))
            {
                HighLightContent_Text = myLabel2.Text;
            }
                
            // Worked example with the defaults: the email fills {0}, "Customer Support Team"
            // becomes "#", and Split gives two parts, the text up to "contact our " and an empty
            // string after it.
            textTitle = string.Format(textTitle, App.Instance.EmailUsingToForgotPassword);
            // Any '#' already in the formatted text, for example in the email address, also
            // becomes a split point.
            textTitle = textTitle.Replace(HighLightContent_Text, "#");
            var arrayText = textTitle.Split('#');


			var spanList = new FormattedString();
			// Adds one plain span per part and, between neighbouring parts, a bold underlined span
			// holding the highlight text, which rebuilds the wording with the phrase styled. If
			// the phrase is absent there is only one part and no highlighted span.
			for (int i = 0; i < arrayText.Length; i++)
			{
				var span = new Span
				{
					FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
					FontSize = lblCheckYourInbox.FontSize,
                    TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                    Text = arrayText[i]
				};
				spanList.Spans.Add(span);

				if (i < arrayText.Length - 1)
				{
					var span1 = new Span()
                        {
                            FontAttributes = FontAttributes.Bold,
                            FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTDemi"),
                            FontSize = lblCheckYourInbox.FontSize,
                            TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                            Text = HighLightContent_Text,
                            TextDecorations = TextDecorations.Underline
                        };
					
					spanList.Spans.Add(span1);
				}
			}

			lblCheckYourInbox.FormattedText = spanList;
            // The recognizer covers the whole label, so a tap anywhere on the message opens
            // feedback, not only a tap on the highlighted phrase.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) => {
                TapManager.GetInstance().AllowOneShortDuration(() => {
                    gotoFeedBackPage();
                });
            };
            lblCheckYourInbox.GestureRecognizers.Add(tapGesture);


		}

        /// <summary>
        /// Prefills a FeedBackPage with comment, subject and category texts from CustomLabel keys
        /// and with the forgot-password email, then pushes it through MainContentPage under the
        /// "menu_feedback" menu item.
        /// </summary>
        void gotoFeedBackPage(){
            var comment = new CustomLabel("ContactUsLink_PassDefaultComment", "ForgotPasswordOptionsPage");
            var subject = new CustomLabel("ContactUsLink_PassDefaultSubject", "ForgotPasswordOptionsPage");
            var category = new CustomLabel("ContactUsLink_PassDefaultCategory", "ForgotPasswordOptionsPage");

            var feedbackPage = new FeedBackPage();
            feedbackPage.CommentText = comment.Text;
            feedbackPage.SubjectText = subject.Text;
            feedbackPage.CategoryText = category.Text;
            feedbackPage.EmailText = App.Instance.EmailUsingToForgotPassword;
            feedbackPage.IsOpenPageFromProfile = true;
            feedbackPage.ShowNewStyle();
            App.Instance.MainContentPage.ShowPagePush(feedbackPage, new MenuItem("menu_feedback"));
        }

		void createLoginWithExsitingAccount_UI()
		{
			int paddingChanged = App.ScreenWidth < 375 ? 5 : 30;
			layoutFooter = new CustomStackLayout()
			{
				Padding = new Thickness(paddingChanged, 0, paddingChanged, 20)
			};
            // PositionProportional with x 0.5 and y 1 anchors the footer to the bottom at full
            // width, with a fixed height of 2.2 times the header height.
            mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 1, 1, SimpleHeader.FixedHeight * 2.2), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);


			var loginButton = new CustomButton("SignInButton", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Text = "TRY AGAIN",
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
			};
			loginButton.Clicked += (s, e) =>
			{
                // PerformTryAgain is handed over as a callback, so TryAgainClicked runs only when
                // the ReCaptcha manager invokes it.
                ReCaptchaServiceManager.GetInstance().Excute(PerformTryAgain);
			};
            layoutFooter.Children.Add(loginButton);

            // Only a non-empty label text overrides the button, and then its visibility is taken
            // from the label too. Otherwise the default text stays and the button remains visible.
            var myLabel = new CustomLabel("TryAgainButton", "ForgotPasswordOptionsPage");
			if (myLabel != null && !string.IsNullOrEmpty(myLabel.Text))
			{
				loginButton.IsVisible = myLabel.IsVisible;
				loginButton.Text = myLabel.Text;
			}

			var navigateToCreateAccountButton = new CustomButton("SignInButton", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Text = "BACK TO LOGIN",
				TextColor = Color.Black,
				BackgroundColor = Color.White,				
				BorderColor = Color.Black,
				BorderWidth = 1,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
			};
			navigateToCreateAccountButton.Clicked += (s, e) =>
			{
				// Back-to-login is left entirely to the view model; this page does no navigation
				// itself.
				viewModel.BackToLoginClicked();
			};
            layoutFooter.Children.Add(navigateToCreateAccountButton);

            myLabel = new CustomLabel("BackToLoginButton", "ForgotPasswordOptionsPage");
			if (myLabel != null && !string.IsNullOrEmpty(myLabel.Text))
			{
				navigateToCreateAccountButton.IsVisible = myLabel.IsVisible;
				navigateToCreateAccountButton.Text = myLabel.Text;
			}

		}

        public void PerformTryAgain(){
            viewModel.TryAgainClicked();
        }

		protected void BuildContentContainer()
		{
			// The page binds to itself, not to the view model.
			this.BindingContext = this;

			// The layout must exist before the two builders below run, because both add children
			// to it.
			mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand
			};



			BuildUI_WithNoHeaderLayout();
            createLoginWithExsitingAccount_UI();
            // The handler is attached again on every rebuild.
            this.SizeChanged += LoginPage_SizeChanged;
		}

        double yFooter = 0;
        /// <summary>
        /// Records the footer's Y the first time it is non-zero; while Bounds.Y is still 0, later
        /// size changes try again.
        /// </summary>
        void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            if (yFooter == 0)
                yFooter = layoutFooter.Bounds.Y;
        }

        /// <summary>
        /// These INewForgotPasswordView members do nothing on this page. Validate always reports
        /// success, and ShowError displays nothing.
        /// </summary>
        public void ShowWebView(string url, string title = null)
		{
		}

		public void SetBorder(View view)
		{
		}

		public void UpdateTabBarLayout()
		{
		}

		public void UpdateUI_NumberUnreadMsg()
		{
		}

		public bool Validate(List<ControlContainer> controls)
		{
			return true;
		}

		public void ShowError(string message)
		{
		}

		public void ForgotPasswordSuccessfully()
		{
		}
	}
}
