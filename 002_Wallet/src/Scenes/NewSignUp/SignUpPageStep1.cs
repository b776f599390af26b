/*
 * Builds the first sign-up screen: a header whose back command returns to login, a title and one
 * country picker made from a single DynamicForm through LayoutHelper, and a NEXT button near the
 * bottom. BuildContentContainer creates a fresh absolute layout and then adds the header, the body
 * and the footer in that order. Building the body fills controls, which is read at index 0 to
 * preselect the first country. Pressing NEXT scans controls, writes the chosen country into
 * App.Instance.SignupBody, creating it if needed, and opens step 2.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Scenes.NewSignUp
{
	public class SignUpPageStep1 : BaseContentPage<INewSignUpView, NewSignUpViewModel>, INewSignUpView
    {
		protected override string pageId { get { return "LoginPage"; } }
		/// <summary>
		/// views holds what LayoutHelper returns for the forms; controls is filled by that same
		/// call and read afterwards by createBody_UI and onNextBtnClicked.
		/// </summary>
		private List<Xamarin.Forms.View> views = new List<Xamarin.Forms.View>();
        private List<ControlContainer> controls = new List<ControlContainer>();

		private SimpleHeader header;
        public static bool ShouldBePushed = false;

		private CustomStackLayout containerLayout;
		private CustomStackLayout layoutFooter;
        private CustomButton footerBtn;

		/// <summary>
		/// header is not null-checked here, so this relies on BuildHeader having run; the back
		/// command shows the login page and the press is consumed.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			header.BackCommand?.Execute(null);
			return true;
		}

		public override void BuildMainContainer()
		{
			mainContainerLayout = null;
			BuildContentContainer();
		}

		protected override void OnAppearing()
		{
			MyAnalyticsManager.TrackingPage("SignUpWizardPage");
		}

		public override INewSignUpView GetMvvmView()
		{
			return this;
		}

		private void BuildHeader()
		{
			header = new SimpleHeader("Header", pageId,
				new Command(() =>
				{
					App.Instance.ShowLogin();
				}), true);


			mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
		}


		private void BuildUI_WithNoHeaderLayout()
		{
			// Same width rule as the other pages: 5 units of side padding below 375 units of
			// screen width, otherwise 30.
			var padding = App.ScreenWidth < 375 ? 5 : 30;
			containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(padding, 10, padding, 10),
				Spacing = 30
			};

			mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize),
				AbsoluteLayoutFlags.WidthProportional);


			mainContainerLayout.BackgroundColor = Xamarin.Forms.Color.White;

			var textTemp = new CustomLabel("TitleStep1_Text", "SignUpWizardPage")
			{
				FontSize = 24,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
			};
            containerLayout.Children.Add(textTemp);



			createBody_UI();
		}

		private void createBody_UI()
		{
			var dynamicForms = new List<DynamicForm>();

            var form1 = new DynamicForm()
            {
				ID = "1b45bf29-c59d-057c-8b0d-54fd81eeba83",
                Field = "country",
                Caption = "COUNTRY",
                DisplayType = DisplayType.Country,
                ShowCaption = true,
                IsEnabled = true
            };

			dynamicForms.Add(form1);

			// If the Country_Text lookup yields non-empty Text, it replaces the caption and its
			// IsVisible sets whether the field is enabled.
			var testlb = new CustomLabel("Country_Text", "SignUpWizardPage");

			if (testlb != null && !string.IsNullOrEmpty(testlb.Text))
			{
                form1.IsEnabled = testlb.IsVisible;
				form1.Caption = testlb.Text;
			}

			// The returned views are added to rowLayout in list order; controls must receive the
			// country control at index 0 for the default selection below.
			views = LayoutHelper.BuildUILoginWithEmail(dynamicForms, new CustomErrorLayout(), controls, this.pageId);

			var rowLayout = new CustomStackLayout()
			{
				Spacing = 22,
                Padding = new Thickness(0,20)
			};

			foreach (var v in views)
				rowLayout.Children.Add(v);

			this.containerLayout.Children.Add(rowLayout);

            // set default country
			var _test = (controls[0].Container as CountryBoxView);

            var tempPickerView = (_test).SourcePicker;
			tempPickerView.SelectedIndex = 0;
		}

		private void createLoginWithExsitingAccount_UI()
		{
			var padding = App.ScreenWidth < 375 ? 5 : 30;
			layoutFooter = new CustomStackLayout()
			{
                Padding = new Thickness(padding, 0, padding, 20),

            };

			// Footer anchored at proportional position (0.5, 0.97), full width, with the header's
			// fixed height.
			this.mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.97, 1, SimpleHeader.FixedHeight),
                AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

			footerBtn = new CustomButton("SignInButton", pageId)
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = "NEXT",
				TextColor = Color.White,
				BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
			};

            footerBtn.Clicked += (s, e) =>
            {
                this.onNextBtnClicked();
            };

			layoutFooter.Children.Add(footerBtn);


			// A non-empty NextStep1_Button lookup overrides the button's text and visibility.
			var button2LabelParam = new CustomLabel("NextStep1_Button", "SignUpWizardPage");

			if (button2LabelParam != null && !string.IsNullOrEmpty(button2LabelParam.Text))
			{
                footerBtn.IsVisible = button2LabelParam.IsVisible;
				footerBtn.Text = button2LabelParam.Text;
			}
		}

		/// <summary>
		/// For each Country control with a non-null PickerText, it ensures SignupBody exists, sets
		/// its Country and opens step 2. An existing SignupBody is reused, so its DateJoined and
		/// other fields are kept. Any exception for a control is copied into ExceptionReportModel
		/// and reported, and the loop moves on to the next control.
		/// </summary>
		private void onNextBtnClicked()
        {
            foreach (var control in this.controls)
            {
                try
                {
                    if (control.DisplayType == DisplayType.Country)
                    {
                        var pickerView = (control.Container as CountryBoxView);
						string selectedCountry = pickerView?.PickerText;

                        if (pickerView != null && selectedCountry != null)
                        {
                            if (App.Instance.SignupBody == null)
                            {
                                App.Instance.SignupBody = new SignupBody
                                {
                                    Properties = new List<Property>(),
                                    DateJoined = DateTime.Now
                                };
                            }
                            App.Instance.SignupBody.Country = selectedCountry;

                            App.Instance.ShowNewSignUpPage_Step2();
                        }
                    }
                }
                catch(Exception ex)
                {
                    App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;

                    App.Instance.SendExceptionReport();
                }
            }
        }

		/// <summary>
		/// Header, body and footer are added in this order, after the layout they attach to is
		/// created.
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

        /// <summary>
        /// This page never asks for the confirm popup, and ShowConfirmPopup does nothing.
        /// </summary>
        bool INewSignUpView.EnableConfirmPopup()
        {
            return false;
        }

        void INewSignUpView.ShowConfirmPopup(SignupBody signupBody)
        {
        }
    }
}
