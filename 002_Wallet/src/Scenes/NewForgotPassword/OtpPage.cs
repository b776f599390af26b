/*
 * Builds the one-time-code screen for the forgot-password flow. The screen has a header whose back
 * command pops navigation, a title and a masked phone number. Below those sit a row of six
 * single-digit entries, a hidden error label and a tappable link that asks the view model to send
 * a new code. BuildMainContainer resets state and calls BuildContentContainer, which creates the
 * absolute layout before BuildHeader and BuildUI_WithNoHeaderLayout add children to it. Each digit
 * entry moves focus forward when filled and back when emptied; filling the sixth joins all entries
 * and passes the string to the view model's ValidateOtp. The view model reports results back
 * through ShowError.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Scenes.Login;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Scenes.NewForgotPassword
{
	public class OtpPage : BaseContentPage<INewForgotPasswordView, NewForgotPasswordViewModel>, INewForgotPasswordView
	{

        protected override string pageId { get { return "LoginPage"; } }
		/// <summary>
		/// Filled in creation order by OneView_V2, so on the first build entry i has TabIndex i;
		/// the TextChanged handler relies on that to find neighbours and to assemble the code.
		/// </summary>
		private List<CustomEntry> entries = new List<CustomEntry>();
		/// <summary>
		/// Parallel to entries: the border effect attached to each digit box's layout, in the same
		/// order.
		/// </summary>
		private List<BorderColorEffect> borderColorEffects = new List<BorderColorEffect>();
		private Wallet.Scenes.Login.SimpleHeader header;
        public static bool ShouldBePushed = false;

        private CustomStackLayout containerLayout;
        private CustomStackLayout layoutFooter;

        private List<Label> labels = null;

        /// <summary>
        /// Created hidden by CreateErrorLabel; ShowError dereferences it, so the UI must be built
        /// before the view model reports an error.
        /// </summary>
        private CustomLabel errorLb = null;

		/// <summary>
		/// Routes the hardware back button through the header's command, which pops the page.
		/// Returning true stops the platform's own back handling, so the press is consumed even if
		/// header is null.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			 header?.BackCommand?.Execute(null);
			return true;
		}

        public override void BuildMainContainer()
        {
            // Clearing mainContainerLayout makes BuildContentContainer start from a fresh layout
            // instead of adding to the old one.
            labels = new List<Label>();
            mainContainerLayout = null;
			BuildContentContainer();
		}

		/// <summary>
		/// The page is rebuilt only after GetAppConfigAsync has completed.
		/// </summary>
		private async System.Threading.Tasks.Task ReloadUIAsync()
		{
			await App.Instance.GetAppConfigAsync();
			mainContainerLayout = null;
			BuildMainContainer();
		}

		public override INewForgotPasswordView GetMvvmView()
		{
			return this;
		}

		private void BuildHeader()
		{
			// The back command pops the top page from App.Instance.MainPage's navigation stack;
			// the returned task is not awaited.
			header = new Wallet.Scenes.Login.SimpleHeader("Header", pageId,
			   new Command(() =>
				 {
					 App.Instance.MainPage.Navigation.PopAsync();
				 }), true);

			// Full width (proportional width 1) at the top, with the header's fixed height.
			mainContainerLayout.Children.Add(header, new Rectangle(0, 0, 1, SimpleHeader.FixedHeight), AbsoluteLayoutFlags.WidthProportional);
		}


		private void BuildUI_WithNoHeaderLayout()
		{
			// Screens narrower than 375 units get 5 units of side padding, wider ones 30.
			var padding = App.ScreenWidth < 375 ? 5 : 30;
			containerLayout = new CustomStackLayout("BoardingPageContainer", pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(padding, 0, padding, 20),
				Spacing = 22
			};

            // Placed directly below the header at y = SimpleHeader.FixedHeight, full width, auto
            // height.
            mainContainerLayout.Children.Add(containerLayout, new Rectangle(0, SimpleHeader.FixedHeight, 1, AbsoluteLayout.AutoSize),
			    AbsoluteLayoutFlags.WidthProportional);


			mainContainerLayout.BackgroundColor = Xamarin.Forms.Color.White;

			var title = new CustomLabel("OtpTitle_Text", "ForgotPasswordOptionsPage")
			{
                FontSize = 28,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.4),
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000"))
			};
            containerLayout.Children.Add(title);

			// Masks the code and number: one asterisk per element of the code, a space, then the
			// number with all but its last three characters starred. For example, a three-element
			// code and the number 412345678 give "*** ******678"; a number of three or fewer
			// characters is shown in full.
			var infomationStr = "";
			foreach(var _ in App.Instance.MobileCodeUsingToForgotPassword)
			{
				infomationStr += "*";
			}
			infomationStr += " ";
			var countOfMobileNumber = App.Instance.MobileNumberUsingToForgotPassword.Length;
			for (int it = 0; it < countOfMobileNumber; it++)
			{
				if (countOfMobileNumber - it <= 3)
				{
					infomationStr += App.Instance.MobileNumberUsingToForgotPassword[it];
				}
				else
				{
					infomationStr += "*";
				}
			}

			var infomation = new CustomLabel()
			{
				Text = infomationStr,
				FontSize = 16,
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.Center,
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
				FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
				LineHeight = 1.5,
                };

			containerLayout.Children.Add(infomation);

			// Child order sets the stack order: digit boxes, then the error label, then the
			// send-new link.
			this.createOtpView_V2();

            this.CreateErrorLabel();


			// sendnewotp
            this.CreateSendNewOtpView();
		}

		protected override void OnAppearing()
        {
			MyAnalyticsManager.TrackingPage("ForgotPasswordOptionsPage");
        }

        private void CreateErrorLabel()
        {
            // Starts hidden; ShowError replaces the text before making it visible.
            this.errorLb = new CustomLabel("Login_Invalid_EmailOrPass", this.pageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique"),
                FontSize = 11,
                Margin = new Thickness(0, 3, 0, 0),
                TextColor = Color.FromHex("#e74c3c")
            };
            this.containerLayout.Children.Add(this.errorLb);
        }

        private void CreateSendNewOtpView()
        {
            // Hard-coded text and visibility used unless the SendNewOtp_Text lookup below supplies
            // its own.
            var temp = new CustomLabel("Login_RetreivePass", "LoginPage")
            {
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                BackgroundColor = Color.Transparent,
				HeightRequest = 40,
				HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
                Text = "Send a new OTP",
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
            };

            this.containerLayout.Children.Add(temp);

            var guestButtonTapGesture = new TapGestureRecognizer();
			guestButtonTapGesture.Tapped += (s, e) =>
			{

				// The tap does not call SendOTP directly; it passes the call to
				// TapManager.AllowOneShortDuration.
				TapManager.GetInstance().AllowOneShortDuration(() =>
				{
					this.viewModel.SendOTP();
				});
			};

			temp.GestureRecognizers.Add(guestButtonTapGesture);

			var sendNewOtpLb = new CustomLabel("SendNewOtp_Text", "ForgotPasswordOptionsPage");

			// When a label built from the SendNewOtp_Text key ends up with non-empty Text, its
			// Text and IsVisible override the defaults above.
			if (sendNewOtpLb != null && !string.IsNullOrEmpty(sendNewOtpLb.Text))
			{
                temp.IsVisible = sendNewOtpLb.IsVisible;
				temp.Text = sendNewOtpLb.Text;
			}
        }

		/// <summary>
		/// Builds an outer one-cell grid holding an inner grid of one row and six equal star
		/// columns, 100 units below the masked number. Box i goes in column i, and count mirrors
		/// colIt, so box i gets id i.
		/// </summary>
		private void createOtpView_V2()
		{
			var colMainLayout = new CustomStackLayout()
			{
				Padding = new Thickness(0, 100, 0, 0),
			};
			this.containerLayout.Children.Add(colMainLayout);


            var allInOneGridRow = new Grid();


			allInOneGridRow.RowDefinitions.Add(new RowDefinition {
				Height = new GridLength(1, GridUnitType.Star)
            });

			allInOneGridRow.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			colMainLayout.Children.Add(allInOneGridRow);

			var miniGrid = new Grid();


			miniGrid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Star)
			});
			for (var colIt = 0; colIt < 6; colIt++)
			{
                    miniGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
					});
				}
			allInOneGridRow.Children.Add(miniGrid,0,0);


			var count = 0;
            for (var colIt = 0; colIt < 6; colIt++)
                {
                var onceView = this.OneView_V2(count);
                count++;

					miniGrid.Children.Add(onceView,colIt, 0);

                }
		}


        /// <summary>
        /// Returns a 60x60 stack holding one numeric, single-character entry with a light grey
        /// 1-unit border effect on the stack. The id becomes the entry's TabIndex, which the
        /// TextChanged handler uses as its position in entries.
        /// </summary>
        private CustomStackLayout OneView_V2(int id)
        {
			var layout = new CustomStackLayout()
			{
				WidthRequest = 60,
				HeightRequest = 60,
			};

			var entry = new CustomEntry()
			{
				Text = "",
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,
				HeightRequest = 60,
				FontAttributes = FontAttributes.Bold,
				FontSize = 26,
				Keyboard = Keyboard.Numeric,
				MaxLength = 1,
				TabIndex = id,
				         
			};

			layout.Children.Add(entry);
            var myBorderColorEffect = new BorderColorEffect {
                Color = Color.FromHex("#dbdbdb"),
                BorderWidth = 1
            };
			layout.Effects.Add(myBorderColorEffect);


            entries.Add(entry);
            borderColorEffects.Add(myBorderColorEffect);
            entry.Focused += (s, e) => {
                var senderEntry = (CustomEntry)s;
                var tempTabIndex = senderEntry.TabIndex;
            };

			entry.Unfocused += (s, e) =>
			{
			};

            // Typing into box 2 (length 1, index below 5) focuses box 3. Typing into box 5 joins
            // the Text of every entry in list order and calls ValidateOtp; boxes 1 to 6 holding 1
            // to 6 give "123456", and empty boxes make the string shorter. Emptying a box (length
            // 0) focuses the previous one, except for box 0.
            entry.TextChanged +=  (s, e) =>
			{
				var senderEntry = (CustomEntry)s;
				var tempTabIndex = senderEntry.TabIndex;

                if(senderEntry.Text.Length == 1)
                {
					if (tempTabIndex< 5)
					{
                        entries[tempTabIndex + 1].Focus();
					}
					else {
                        var otp = "";
                        foreach(var eKey in entries)
                        {
                            otp += eKey.Text;
                        }
                        this.viewModel.ValidateOtp(otp);
					}
                }
                else
                {
                    if(tempTabIndex > 0)
                    entries[tempTabIndex - 1].Focus();
                }
			};

			return layout;
				}

		/// <summary>
		/// Alternative layout: a transparent numeric Editor overlaid on a horizontal row of six
		/// labels showing 0 to 5, both in the same full-width, 100-unit-high region.
		/// </summary>
		private void createOtpView()
		{
			var colMainLayout = new CustomAbsoluteLayout()
			{
                HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
			};
			this.containerLayout.Children.Add(colMainLayout);

			var colViewOption = new CustomStackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 20,
				BackgroundColor = Color.Yellow
			};
			colMainLayout.Children.Add(colViewOption, new Rectangle(0, 0, 1, 100),
					AbsoluteLayoutFlags.WidthProportional);

			var aEntry = new Editor
			{
				BackgroundColor = Color.Transparent,
				Keyboard = Keyboard.Numeric,
				TextColor = Color.Transparent
			};

			colMainLayout.Children.Add(aEntry, new Rectangle(0, 0, 1, 100),
					AbsoluteLayoutFlags.WidthProportional);

			for (var i = 0; i < 6; i++)
			{
				var _tempLb = new CustomLabel()
				{
					Text = i.ToString(),
					FontSize = 16,
					HorizontalTextAlignment = TextAlignment.Center,
					HorizontalOptions = LayoutOptions.Center,
					TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
					FontFamily = WalletExtension.DeviceFontFamilyValue("Futura Book"),
					LineHeight = 1.5,
                };

				colViewOption.Children.Add(_tempLb);
			}
		}
 
		/// <summary>
		/// Footer anchored at proportional position (0.5, 0.97). Its button first shows sign-up
		/// step 1, then calls RemoveAllPages.
		/// </summary>
		private void createLoginWithExsitingAccount_UI()
		{
			var padding = App.ScreenWidth < 375 ? 5 : 30;
			layoutFooter = new CustomStackLayout()
			{
                Padding = new Thickness(padding, 0, padding, 20),
			};

			this.mainContainerLayout.Children.Add(layoutFooter, new Rectangle(0.5, 0.97, 1, SimpleHeader.FixedHeight),
                AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

			var button = new CustomButton("SignInButton", pageId)
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Text = "CREATE ACCOUNT",
				BackgroundColor = Color.Black,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f)
			};

			button.Clicked += (s, e) =>
			{
				App.Instance.ShowNewSignUpPage_Step1();
				App.Instance.RemoveAllPages();
			};

			layoutFooter.Children.Add(button);
		}

		#region IView various implementations

		/// <summary>
		/// The page is its own binding context. The layout must exist before BuildHeader and
		/// BuildUI_WithNoHeaderLayout add to it. Each call adds another KeyPressed subscription.
		/// </summary>
		protected void BuildContentContainer()
		{
			BindingContext = this;
            mainContainerLayout = new CustomAbsoluteLayout("Login_Layout", this.pageId)
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

            BuildHeader();
            BuildUI_WithNoHeaderLayout();

			KeyPressed += CustomPage_KeyPressed;
		}

		#endregion IView various implementations


		#region IKeyPess

		public event EventHandler<KeyEventArgs> KeyPressed;

		/// <summary>
		/// Forwards key events to KeyPressed subscribers; with none attached it does nothing.
		/// </summary>
		public void SendKeyPressed(object sender, KeyEventArgs e)
		{
			KeyPressed?.Invoke(sender, e);
		}

		void CustomPage_KeyPressed(object sender, KeyEventArgs e)
		{
			if (KeyPressed == null)
			{
				return;
			}
		}
		#endregion



		#region OTPPage

		/// <summary>
		/// Accepts any list of controls.
		/// </summary>
		public bool Validate(List<ControlContainer> controls)
		{
			return true;
		}

		#endregion

        /// <summary>
        /// A null or empty message hides the error label; any other message is shown in it.
        /// </summary>
        public void ShowError(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                this.errorLb.IsVisible = true;
                this.errorLb.Text = message;
            }
            else
            {
                this.errorLb.IsVisible = false;
            }
        }

        /// <summary>
        /// These interface members have no effect on this page.
        /// </summary>
        public void ForgotPasswordSuccessfully() {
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

    }
}
