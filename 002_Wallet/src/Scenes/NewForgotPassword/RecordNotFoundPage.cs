/*
 * Builds the screen shown when no account matches the forgot-password request. It has a back
 * header, a title and an explanation whose texts come from CustomLabel keys, and a footer that
 * offers account creation or a return to login. BuildContentContainer creates the absolute layout
 * and then adds the header, the content and the footer in that order, each builder writing into
 * mainContainerLayout. The header's back command and the hardware back button both pop the main
 * page's navigation stack.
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

namespace Wallet.Scenes.NewForgotPassword
{
	public class RecordNotFoundPage : BaseContentPage<INewForgotPasswordView, NewForgotPasswordViewModel>, INewForgotPasswordView
	{
        protected override string pageId
        {
            get
            {
                return "LoginPage";
            }
        }

		SimpleHeader header;
		public static bool ShouldBePushed = false;

		CustomStackLayout containerLayout;
		CustomStackLayout layoutFooter;

		/// <summary>
		/// Sends the hardware back press through the header's command so it pops the same way as
		/// the header's back control. If the header is not built yet nothing happens, but the press
		/// is still marked as handled.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			header?.BackCommand?.Execute(null);
			return true;
		}

		public override void BuildMainContainer()
		{
			mainContainerLayout = null;
			BuildContentContainer();
		}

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


		void BuildHeader()
		{

			// The back command pops the navigation of App.Instance.MainPage without awaiting the
			// result.
			header = new SimpleHeader("Header", pageId, new Command(() => {
				App.Instance.MainPage.Navigation.PopAsync();
			}), true);
			// The header spans the full width at the top, with height SimpleHeader.FixedHeight,
			// which is the offset the content block below starts from.
			mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);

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

			mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.WidthProportional);

			mainContainerLayout.BackgroundColor = Color.White;

			// No text is set here, so the title shows whatever CustomLabel supplies for the
			// "RecordNotFoundTitle_Text" key. The explanation label below works the same way.
			var lblEmail = new CustomLabel("RecordNotFoundTitle_Text", "ForgotPasswordOptionsPage")
			{
				FontSize = 28,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2),
                TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
			};
			containerLayout.Children.Add(lblEmail);


			var lblContent = new CustomLabel("NoAccount_Text", "ForgotPasswordOptionsPage")
			{
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
				FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
				LineHeight = 1.5,
			};

			containerLayout.Children.Add(lblContent);


		}

		/// <summary>
		/// Reports the page to analytics under the "ForgotPasswordOptionsPage" name rather than its
		/// own.
		/// </summary>
		protected override void OnAppearing()
		{
			MyAnalyticsManager.TrackingPage("ForgotPasswordOptionsPage");
		}

		void createLoginWithExsitingAccount_UI()
		{
			int paddingChanged = App.ScreenWidth < 375 ? 5 : 30;
			layoutFooter = new CustomStackLayout()
			{
				Padding = new Thickness(paddingChanged, 0, paddingChanged, 20)
			};
			// Anchored to the bottom centre at full width, with a fixed height of 2.2 times the
			// header height.
			mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 1, 1, SimpleHeader.FixedHeight * 2.2), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

			var loginButton = new CustomButton("SignInButton", pageId)
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = "CREATE ACCOUNT",
				BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
			};
			// The sign-up page is shown first, and RemoveAllPages runs after it.
			loginButton.Clicked += (s, e) =>
			{
				App.Instance.ShowNewSignUpPage_Step1();
				App.Instance.RemoveAllPages();
			};
			layoutFooter.Children.Add(loginButton);

			// Only a non-empty label text overrides the button, and then the label's visibility is
			// applied too.
			var myLabel = new CustomLabel("CreateAccountButton", "ForgotPasswordOptionsPage");
			if (myLabel != null && !string.IsNullOrEmpty(myLabel.Text))
			{
				loginButton.IsVisible = myLabel.IsVisible;
				loginButton.Text = myLabel.Text;
			}

			// "LoginPage" matches pageId, so both buttons use the same identifiers.
			var navigateToCreateAccountButton = new CustomButton("SignInButton", "LoginPage")
			{
				HorizontalOptions = LayoutOptions.Center,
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
				// Uses the record-not-found variant of the view model's back-to-login handler.
				viewModel.BackToLoginClicked_RecordNotFound();
			};
			layoutFooter.Children.Add(navigateToCreateAccountButton);

			myLabel = new CustomLabel("BackToLoginButton", "ForgotPasswordOptionsPage");
			if (myLabel != null && !string.IsNullOrEmpty(myLabel.Text))
			{
				navigateToCreateAccountButton.IsVisible = myLabel.IsVisible;
				navigateToCreateAccountButton.Text = myLabel.Text;
			}


		}

		protected void BuildContentContainer()
		{
			this.BindingContext = this;

			// The layout must exist before the header, content and footer builders run, because
			// each adds children to it.
			mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			BuildHeader();

			BuildUI_WithNoHeaderLayout();
			createLoginWithExsitingAccount_UI();

			// The handler is attached again on every rebuild.
			this.SizeChanged += LoginPage_SizeChanged;
		}

        double yFooter = 0;
        /// <summary>
        /// Records the footer's Y once it is non-zero; while it is still 0, later size changes try
        /// again.
        /// </summary>
        void LoginPage_SizeChanged(object sender, EventArgs e)
        {
            if (yFooter == 0)
                yFooter = layoutFooter.Bounds.Y;
        }

        /// <summary>
        /// These INewForgotPasswordView members do nothing on this page. Validate always returns
        /// true, and ShowError shows nothing.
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
