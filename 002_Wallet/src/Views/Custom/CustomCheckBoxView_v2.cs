/*
 * Lays out a checkbox beside a spannable label whose highlighted link text is black and
 * underlined, with a hidden red error label below the label. Tapping the highlighted text calls
 * actTap with the view id and the raw linkURL, and any tap on the label toggles the checkbox. On
 * iOS, when link text is set, a further recognizer also calls actTap on label taps. The row height
 * is fixed once, at the checkbox height times a localized line count.
 */
using System;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class CustomCheckBoxView_v2 : CustomStackLayout
	{
		public string ValidationErrorMessage;
		public XLabs.Forms.Controls.CheckBox CheckBox { get; set; }
		public Wallet.Views.CustomControl.CustomSpannableLabel Label { get; set; }
		public CustomLabel lbError { get; set; }

		bool isSizeChanged = false;

		/// <summary>
		/// numbers of lines of CheckBoxView_v2 after resize layout
		/// </summary>
		double numberLines = 3.0;

		public CustomCheckBoxView_v2(string text = null,
			string linkText = null,
			string linkURL = null,
			Action<string, string> actTap = null,
			string id = null,
			string pageId = null,
			bool isHideImageCheckBox = false) : base()
		{
			CheckBox = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
			CheckBox.WidthRequest = 30;

			string _contentText = text ?? "Agree to terms & conditions of the programme";
			string _linkText = linkText ?? "terms & conditions";
			var _viewId = id ?? "";

			// The label id is id plus "_label", so a null id gives "_label".
			Label = new Wallet.Views.CustomControl.CustomSpannableLabel(id+"_label",pageId)
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				Text = _contentText,
				HighLightText = _linkText,
				HighLightColor = Color.Black,
				HighLightUnderline = true,
				SpannableOnClickedDelegate = (view) =>
				{
					// Passes linkURL as given, so it may be null, unlike the id, which defaults to
					// "".
					actTap?.Invoke(_viewId, linkURL);
				}
			};

            var tapGesture = new TapGestureRecognizer();
            // Flips the checkbox on every tap of the label, so tapping the text works like tapping
            // the box.
            tapGesture.Tapped += (s,e)=>{

                if (CheckBox.Checked)
                {
                    CheckBox.Checked = false;
                }
                else
                {
                    CheckBox.Checked = true;
                }

            };
            Label.GestureRecognizers.Add(tapGesture);

			// Define numberLines by LanguageKey
			if (Device.RuntimePlatform == Device.iOS)
			{
				// The line count comes from the localized consent key; a missing or unparsable
				// value keeps 3.0.
				var _numberLinetextView = new CustomLabel("ContactConsentLabelMaxLines", "SignupPage");
				if (!string.IsNullOrEmpty(_numberLinetextView.Text))
				{
					try
					{
						numberLines = Double.Parse(_numberLinetextView.Text);
					}
					catch (Exception) { }
				}
			}
			else
			{
				var _numberLinetextView = new CustomLabel("ContactConsentLabelMaxLines_Android", "SignupPage");
				if (!string.IsNullOrEmpty(_numberLinetextView.Text))
				{
					try
					{
						numberLines = Double.Parse(_numberLinetextView.Text);
					}
					catch (Exception) { }
				}
			}

			// On iOS, tapping the label also calls actTap whenever the link text is non-empty, in
			// addition to the toggle recognizer added above.
			if (Device.RuntimePlatform == Device.iOS && !string.IsNullOrEmpty(_linkText))
			{
				Label.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command((obj) =>
					{
						actTap?.Invoke(_viewId, linkURL);
					})
				});

			}

			ControlId = id;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.StartAndExpand;
			Orientation = StackOrientation.Horizontal;

			// CheckBox
			Children.Add(CheckBox);

			// wrap label,txCusCheckboxError into layout
			var layoutAdLb_Err = new CustomStackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
			Children.Add(layoutAdLb_Err);

			// add Label
			layoutAdLb_Err.Children.Add(Label);

			// add lbError
			lbError = new CustomLabel()
			{
				Text = "",
				TextColor = Color.Red,
				IsVisible = false
			};
			layoutAdLb_Err.Children.Add(lbError);

			if (isHideImageCheckBox)
			{
				CheckBox.WidthRequest = 0;
				Spacing = 0;
			}

			CheckBox.VerticalOptions = LayoutOptions.Start;
			Label.VerticalOptions = LayoutOptions.Start;

			// One-time sizing: with a checkbox height of 24 and numberLines 2.0, the row requests
			// 48; the flag keeps later size changes from repeating it.
			SizeChanged += (s, e) =>
			{

				if (!isSizeChanged)
				{
					isSizeChanged = true;
					this.HeightRequest = CheckBox.Height * numberLines;
				}
			};
		}

	}

}
