/*
 * Builds a consent screen with three parts: text paragraphs taken from label text, an optional
 * birth month and year picker, and a footer with join and cancel buttons. Each of the four content
 * label texts is split on '|', and paragraph i takes the i-th piece of each. Inside a paragraph,
 * the link phrase and the bold words are wrapped in '^' markers tagged [l] or [b], then split on
 * '^' into styled spans. ShowMinAgeLayout adds to layoutBody, so it needs BuildContentContainer to
 * have run first. The join button passes a birth date, or null, to joinNowAction, and cancel calls
 * cancelAction.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Scenes.ContactConsentAgreement
{
	public class ContactConsentAgreementPage : Wallet.Views.HeaderBasePage<Wallet.Scenes.ContactConsentAgreement.IContactConsentAgreementView, Wallet.Scenes.ContactConsentAgreement.ContactConsentAgreementViewModel>, IContactConsentAgreementView
	{
		/// <summary>
		/// These four fields are only the fallback texts handed to getString, and they stay empty;
		/// when a label has no text, the result is "", which splits into one empty paragraph.
		/// </summary>
		string ContactConsentContent_Text = "";
		string ContactConsentContentBoldWords_Text = "";
		string ContactConsentContentHyperlinkPhase_Text = "";
		string ContactConsentContentHyperlinkUrl_Text = "";
		CustomAbsoluteLayout layout;
		/// <summary>
		/// Called by the join button with the first day of the chosen birth month, or with null
		/// when no age picker was shown.
		/// </summary>
		public Action<DateTime?> joinNowAction;
		public Action cancelAction;
		CustomStackLayout layoutBody;

		protected override string pageId
		{
			get
			{
				return "ContactConsentAgreementPage";
			}
		}

		public override Wallet.Scenes.ContactConsentAgreement.IContactConsentAgreementView GetMvvmView()
		{
			return this;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Together with OnBackButtonPressed and the hidden menu button, this leaves the footer
			// buttons as the only way off the page.
			headerBarLayout.backBtnLayout.IsVisible = false;
		}

		protected override bool ShouldShowMenuButton()
		{
			return false;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the hardware back press as handled, so the page is not popped.
			return true;
		}

		/// <summary>
		/// Creates a throwaway CustomLabel for controlID on this page only to read the text it
		/// resolves, and returns defaultText when that text is null or empty.
		/// </summary>
		string getString(string controlID, string defaultText)
		{
			CustomLabel tmp = new CustomLabel(controlID, this.pageId, null);

			if (string.IsNullOrEmpty(tmp.Text))
			{
				return defaultText;
			}
			return tmp.Text;
		}

		protected override void BuildContentContainer()
		{
			contentContainer.ControlId = "ContentContainer";
			contentContainer.PageId = this.pageId;
			ThemeHelper.ApplyTheme(contentContainer);
			TrackingManager.GetInstance().Access_ContactConsent();

			BuildUIs();
		}
		private void BuildUIs()
		{
			// The body gets the top 80% of this proportional layout and the footer gets the bottom
			// 20%.
			layout = new CustomAbsoluteLayout(null) { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
			contentContainer.Children.Add(layout);
			AddBody();
			AddFooter();
		}

		void AddParagraph(string _ContactConsentContent_Text,
						  string _ContactConsentContentBoldWords_Text,
						  string _ContactConsentContentHyperlinkPhase_Text,
						  string _ContactConsentContentHyperlinkUrl_Text)
		{
			CustomLabel _tmpLabel = new CustomLabel(null, null, null)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 16
			};

			FormattedString _formattedString = new FormattedString();

			// Every occurrence of the link phrase is wrapped, so "Read our policy now" with phrase
			// "policy" becomes "Read our ^[l]policy^ now".
			if (!string.IsNullOrEmpty(_ContactConsentContentHyperlinkPhase_Text) && _ContactConsentContent_Text.Contains(_ContactConsentContentHyperlinkPhase_Text))
			{
				_ContactConsentContent_Text = _ContactConsentContent_Text.Replace(_ContactConsentContentHyperlinkPhase_Text, "^[l]" + _ContactConsentContentHyperlinkPhase_Text + "^");
			}

			if (!string.IsNullOrEmpty(_ContactConsentContentBoldWords_Text))
			{
				// Bold words are comma-separated, and every occurrence is wrapped as ^[b]word^. A
				// bold word inside the link phrase gives nested markers, and these split into
				// extra empty segments.
				string[] _tmpList = _ContactConsentContentBoldWords_Text?.Split(',');

				foreach (var item in _tmpList)
				{
					if (!string.IsNullOrEmpty(item) && _ContactConsentContent_Text.Contains(item))
					{
						_ContactConsentContent_Text = _ContactConsentContent_Text.Replace(item, "^[b]" + item + "^");
					}
				}
			}

			// This flag is set once for the whole paragraph. Because the tap recognizer sits on
			// the label, a tap anywhere in a paragraph with a link opens the URL.
			bool isCanClick = false;
			// Splitting on '^' separates plain and tagged text: "Read our ^[l]policy^ now" gives
			// "Read our ", "[l]policy" and " now". Empty segments still become empty spans.
			string[] _tmpParentList = _ContactConsentContent_Text?.Split('^');
			foreach (var item in _tmpParentList)
			{
				var _tmpItem = item;
				bool isBlueText = false;
				bool isBoldWord = false;

				if (!string.IsNullOrEmpty(_tmpItem) && _tmpItem.Contains("[l]"))
				{
					isCanClick = true;
					isBlueText = true;
					_tmpItem = _tmpItem.Replace("[l]", "");
				}

				if (!string.IsNullOrEmpty(_tmpItem) && _tmpItem.Contains("[b]"))
				{
					isBoldWord = true;
					_tmpItem = _tmpItem.Replace("[b]", "");
				}

				// All text is black. Link segments are underlined and bold, and bold-word segments
				// are only bold.
				Span _tmpSpan = new Span()
				{
					FontSize = _tmpLabel.FontSize,
					TextColor = Color.Black,
					Text = _tmpItem,
					TextDecorations = isBlueText == true ? TextDecorations.Underline : TextDecorations.None,
					FontAttributes = (isBoldWord == true || isBlueText == true) ? FontAttributes.Bold : FontAttributes.None
				};

				_formattedString.Spans.Add(_tmpSpan);
			}

			_tmpLabel.FormattedText = _formattedString;

			TapGestureRecognizer _tmpLabelGR = new TapGestureRecognizer();
			// Opens the URL in the external browser only when the paragraph held the link phrase
			// and its URL piece is non-empty.
			_tmpLabelGR.Command = new Command(async (_object) => {

				if (isCanClick == true && !string.IsNullOrEmpty(_ContactConsentContentHyperlinkUrl_Text))
				{
					await Xamarin.Essentials.Browser.OpenAsync(_ContactConsentContentHyperlinkUrl_Text, Xamarin.Essentials.BrowserLaunchMode.External);
				}
			});

			_tmpLabel.GestureRecognizers.Add(_tmpLabelGR);

			this.layoutBody.Children.Add(_tmpLabel);
		}

		/// <summary>
		/// An index past the end returns "", so when the bold, phrase or URL lists are shorter than
		/// the content list, the later paragraphs get no styling or link.
		/// </summary>
		string getString(string[] lists, int index)
		{
			if (index < lists.Length)
			{
				return lists[index];
			}
			return "";
		}

		void AddBody()
		{
			layoutBody = new CustomStackLayout(null)
			{
				VerticalOptions = LayoutOptions.Start,
				Padding = new Thickness(15, 15),
			};
			layout.Children.Add(layoutBody, new Rectangle(0, 0, 1, .8), AbsoluteLayoutFlags.All);

			// Only the content list sets the paragraph count. For example, contents "A|B" with
			// URLs "u1" gives paragraph B no URL.
			string[] contents = getString("ContactConsentContent", ContactConsentContent_Text)?.Split('|');
			string[] contentBoldWords = getString("ContactConsentContentBoldWords", ContactConsentContentBoldWords_Text)?.Split('|');
			string[] contentHyperlinkPhase = getString("ContactConsentContentHyperlinkPhase", ContactConsentContentHyperlinkPhase_Text)?.Split('|');
			string[] contentHyperlinkUrl = getString("ContactConsentContentHyperlinkUrl", ContactConsentContentHyperlinkUrl_Text)?.Split('|');

			for (int i = 0; i < contents.Length; i++)
			{
				string _ContactConsentContent_Text = getString(contents, i);
				string _ContactConsentContentBoldWords_Text = getString(contentBoldWords, i);
				string _ContactConsentContentHyperlinkPhase_Text = getString(contentHyperlinkPhase, i);
				string _ContactConsentContentHyperlinkUrl_Text = getString(contentHyperlinkUrl, i);

				AddParagraph(_ContactConsentContent_Text, _ContactConsentContentBoldWords_Text, _ContactConsentContentHyperlinkPhase_Text, _ContactConsentContentHyperlinkUrl_Text);
			}

		}

		/// <summary>
		/// Set only by ShowMinAgeLayout(true); the join handler uses it to decide whether to check
		/// the picker and build a date.
		/// </summary>
		bool isShowMinAgeLayout;
		BirthdayView mobilePickerView;
		Label errLb;
		/// <summary>
		/// When isShow is false it returns at once, so the picker and the error label are never
		/// built and errLb stays null. Otherwise it adds them to layoutBody after the paragraphs.
		/// </summary>
		public void ShowMinAgeLayout(bool isShow, int minAge)
		{
			if (!isShow)
			{
				return;
			}
			isShowMinAgeLayout = isShow;
			CustomStackLayout viewLayout = new CustomStackLayout(null);
			layoutBody.Children.Add(viewLayout);

			CustomLabel label = new CustomLabel("MinAgeContent", pageId, null);
			Label content = new Label()
			{
				Padding = new Thickness(0, 15),
				FontSize = 16,
				TextColor = Color.Black
			};
			viewLayout.Children.Add(content);

			// The label text is a format string, and minAge fills its {0} placeholder.
			string dispStr = string.Format(label.Text, minAge);
			content.Text = dispStr;

			Dictionary<string, IList<string>> yearDic = new Dictionary<string, IList<string>>();
			int currYear = DateTime.Now.Year;
			// Years count down from the current year minus minAge and stop before the current year
			// minus 100. With minAge 18 the list runs from Y-18 to Y-99, which is 82 entries. Each
			// year string is its own key.
			for (int year = currYear - minAge; year > currYear - 100; year--)
			{
				yearDic.Add(year.ToString(), new List<string>() { "", year.ToString() });
			}

			CustomLabel label1 = new CustomLabel("AgeMonthYearLabel", pageId, null);
			string title = label1.Text;
			mobilePickerView = new BirthdayView("DayOfBirthBoxMMMYYYY",
														 title + "-*",
														 title,
														 new CustomErrorLayout(),
														 yearDic, true, this.pageId, "");
			viewLayout.Children.Add(mobilePickerView);
			viewLayout.Children.Add(mobilePickerView.MonthPicker);
			viewLayout.Children.Add(mobilePickerView.YearPicker);

			// Hidden at first. It is shown by a join tap with a missing selection, or by ShowErr.
			this.errLb = new Label()
			{
				Padding = new Thickness(0, 15),
				FontSize = 12,
				TextColor = Color.Red,
				FontAttributes = FontAttributes.Italic | FontAttributes.Bold,
				IsVisible = false
			};
			viewLayout.Children.Add(errLb);

			label1 = new CustomLabel("ErrorText", pageId, null);
			errLb.Text = label1.Text;
		}

		/// <summary>
		/// Always hides the loading screen. The message is shown only when the age layout built
		/// errLb.
		/// </summary>
		public void ShowErr(string msg)
		{
			ShowLoadingScreen(false, null);
			if (this.errLb != null)
			{
				this.errLb.IsVisible = true;
				this.errLb.Text = msg;
			}
		}

		void AddFooter()
		{
			// This local name hides the layoutBody field: the footer buttons go into their own
			// stack in the bottom 20%, not into the body.
			CustomStackLayout layoutBody = new CustomStackLayout(null)
			{
				Margin = new Thickness(15, 10)
			};
			layout.Children.Add(layoutBody, new Rectangle(0, 1, 1, .2), AbsoluteLayoutFlags.All);
			// The literal Text is overwritten below by the label text from "JoinNowText".
			CustomButton btn = new CustomButton("SignInButton", "LoginPage", null)
			{
				Text = "JOIN NOW",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 46,
				BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
			};
			layoutBody.Children.Add(btn);

			CustomLabel label1 = new CustomLabel("JoinNowText", pageId, null);
			btn.Text = label1.Text;

			btn.Clicked += (s, e) =>
			{
				// Stays null when the age picker was not shown.
				DateTime? dateTime = null;

				if (isShowMinAgeLayout)
				{
					// If either picker has no selection, the error label is shown and
					// joinNowAction is not called.
					if (mobilePickerView.MonthPicker.SelectedIndex < 0 ||
						mobilePickerView.YearPicker.SelectedIndex < 0)
					{
						this.errLb.IsVisible = true;
						return;
					}

					var mm = mobilePickerView?.MonthPicker.Value;
					var yyyy = mobilePickerView?.YearPicker?.Value;
					var clueture = new System.Globalization.CultureInfo("en-US");
					// The month and year values are joined as "M/01/Y" and parsed with en-US
					// rules, so the month comes first whatever the device culture is; the result
					// is day 1 of that month.
					dateTime = System.DateTime.Parse(mm + "/01/" + yyyy, clueture);
				}
				// The null-conditional call does nothing when no handler is set.
				joinNowAction?.Invoke(dateTime);
			};

			CustomButton btn1 = null;
			btn1 = new CustomButton("SignInButton", "LoginPage", null)
			{
				Text = "CANCEL",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1),
				TextColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
				BackgroundColor = Color.White
			};

			layoutBody.Children.Add(btn1);

			label1 = new CustomLabel("CancelText", pageId, null);
			btn1.Text = label1.Text;

			// Cancel only calls cancelAction; the page does no navigation of its own.
			btn1.Clicked += (s, e) =>
			{
				cancelAction?.Invoke();
			};
		}
	}
}
