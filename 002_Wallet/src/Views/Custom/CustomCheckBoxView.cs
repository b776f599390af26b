/*
 * Builds a horizontal row of a checkbox, a red asterisk and a column of text paragraphs, with a
 * hidden error label under the paragraphs. The constructor splits the text, link text and link URL
 * on '|' into lists that line up by position. It calls AddParagraph once per text piece. In each
 * paragraph the marked segment is drawn black, bold and underlined, and tapping a paragraph that
 * has one calls actTap with the view id and that piece's URL. The row height is set once, on the
 * first size change, to the checkbox height times a line count read from a localized label.
 */
using System;
using Wallet.Helpers;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class CustomCheckBoxView : CustomStackLayout
	{
		public string ValidationErrorMessage;
		public XLabs.Forms.Controls.CheckBox CheckBox { get; set; }
		public CustomLabel lbError { get; set; }

		bool isSizeChanged = false;

		/// <summary>
		/// numbers of lines of layoutAdLb after resize layout
		/// </summary>
		double numberLines = 3.0;



		#region 20181230
		/// <summary>
		/// Column that holds one label per '|'-separated paragraph; AddParagraph appends to it, so
		/// it must exist before the constructor's loop calls that method.
		/// </summary>
		public CustomStackLayout layoutAdLb;
		void AddParagraph(string _contentText, string _underlineText,string _linkText,  string viewId, Action<string,string> actTap=null)
		{
            var _custLbContact = new CustomLabel("CheckBoxLabel","CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
            };

            var _cusBoldText = new CustomLabel("CheckBoxBoldLabel", "CommonPage");

			var _formattedText = new FormattedString();

            //devide text for underline link
			if (!string.IsNullOrEmpty(_underlineText) && _contentText.Contains(_underlineText))
			{
				_contentText = _contentText.Replace(_underlineText, "^[l]" + _underlineText + "^");
			}

			// Set when any piece carries the marker; the tap handler reads it, so a paragraph
			// without matching link text never calls actTap, although the tap covers the whole
			// label.
			bool isCanClick = false;
			foreach (var item in _contentText.Split('^'))
			{
				var _item = item;
				bool _isUnderline = false;
				bool _isBold = false;

				if (!string.IsNullOrEmpty(_item) && _item.Contains("[l]"))
				{
					isCanClick = true;
					_isUnderline = true;
					_isBold = true;
                    _item = _item.Replace("[l]", "");
				}

				// create label for each parts
				var customSpanLabelItem = new Span()
				{
                    FontSize = _custLbContact.FontSize,
					TextColor = (_isUnderline || _isBold)? Color.Black : _custLbContact.TextColor,
					Text = _item,
					TextDecorations = _isUnderline ? TextDecorations.Underline : TextDecorations.None,
                    FontFamily = _isUnderline || _isBold ? _cusBoldText.FontFamily : _custLbContact.FontFamily
				};

                //underline text for that links.
				_formattedText.Spans.Add(customSpanLabelItem);
			}
            _custLbContact.FormattedText = _formattedText;

            var _tapGestureRecognizer = new TapGestureRecognizer();
			// We could set the IsEnabled property of the recognizer based on network connectivity
			_tapGestureRecognizer.Command = new Command((obj) =>
			{
                //set click when it can click on link.
				if (isCanClick)
				{
					// Execute your method here.
					actTap?.Invoke(viewId, _linkText);
				}
			});
            _custLbContact.GestureRecognizers.Add(_tapGestureRecognizer);

			//add label into layoutAdLb.
            layoutAdLb.Children.Add(_custLbContact);
		}

		/// <summary>
		/// Returns "" past the end, so a shorter link-text or URL list leaves later paragraphs
		/// plain; for example, text "A|B" with link text "x" gives paragraph B an empty underline
		/// text.
		/// </summary>
		string GetString(string[] list, int index)
		{
			if (index >= list.Length)
			{
				return "";
			}
			return list[index];
		}
		#endregion
		#region Cus Code
		public CustomCheckBoxView(string text = null,string linkText = null,string linkURL = null, Action<string,string> actTap = null, string id=null,string pageId=null,bool isHideImageCheckBox=false) : base()
		{
			Spacing = 0;

			CheckBox = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
			CheckBox.WidthRequest = 30;

			string _contentText = text ?? "Agree to terms & conditions of the programme";

			string _linkText = linkText ?? "terms & conditions";

            string _linkURL=linkURL??"";
            var _viewId=id??"";
			layoutAdLb = new CustomStackLayout() { Spacing = 0 };
			// Paragraph i pairs with link text i and URL i. text is never null here because of the
			// default, so the loop always runs at least once.
			string[] _contentTexts = _contentText?.Split('|');
			string[] _underlineTexts = _linkText?.Split('|');
			string[] _linkURLs = _linkURL?.Split('|');
			for (int i = 0; i < _contentTexts.Length; i++)
			{
				string _contentTextItem = GetString(_contentTexts, i);
				string _underlineTextItem = GetString(_underlineTexts, i);
				string _linkURLItem = GetString(_linkURLs, i);
                this.AddParagraph(_contentTextItem, _underlineTextItem, _linkURLItem, _viewId, actTap: actTap);
			}

			// Define numberLines by LanguageKey
			if (Device.RuntimePlatform == Device.iOS)
			{
				// The localized label's text supplies the line count, parsed with the current
				// culture; any parse failure keeps the 3.0 default. Android reads its own key.
				var _numberLinetextView = new CustomLabel("TermAndConditionLabelMaxLines","SignupPage");
				if (!string.IsNullOrEmpty(_numberLinetextView.Text))
				{
					try
					{
						numberLines = Double.Parse(_numberLinetextView.Text);
					}
					catch (Exception) { }
				}
			} else {
                var _numberLinetextView = new CustomLabel("TermAndConditionLabelMaxLines_Android","SignupPage");
                if (!string.IsNullOrEmpty(_numberLinetextView.Text))
                {
                    try
                    {
                        numberLines = Double.Parse(_numberLinetextView.Text);
                    }
                    catch (Exception) { }
                }
			}

			ControlId = id;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.StartAndExpand;
			Orientation = StackOrientation.Horizontal;

			// CheckBox
			Children.Add(CheckBox);

			// Ad
			Children.Add(new Label(){Text = "*",TextColor = Color.Red,Padding = new Thickness(0,0,0,0)});

			// wrap layoutAdLb,txCusCheckboxError into layout
			var layoutAdLb_Err=new CustomStackLayout() { Orientation = StackOrientation.Vertical ,Spacing=0};
			Children.Add(layoutAdLb_Err);

			// add layoutAdLb
			layoutAdLb_Err.Children.Add(layoutAdLb);

			// add lbError
			lbError = new CustomLabel()
			{
				Text = "",
				TextColor = Color.Red,
				IsVisible = false
			};
			layoutAdLb_Err.Children.Add(lbError);

			// Hiding only zeroes the checkbox width; the checkbox stays in the row and keeps its
			// height, which the size handler still multiplies.
			if (isHideImageCheckBox)
			{
				CheckBox.WidthRequest = 0;
				Spacing = 0;
			}
			#region Extra top padding by package name
			var packageName = Hardware.GetPackageName();

			// These two package names get 15 units of top padding; every other package keeps the
			// default padding.
			if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
			{
				// Top, Left, Right, Bottom
				this.Padding = new Thickness(0, 15, 0, 0);
			}
			#endregion

			CheckBox.VerticalOptions = LayoutOptions.Start;
			// The body runs once; the flag stops later size changes, including any caused by the
			// new HeightRequest, from resizing again. With a checkbox height of 20 and numberLines
			// 3.0, the row requests 60.
			SizeChanged += (s, e) =>
			{
				if (!isSizeChanged)
				{
					isSizeChanged = true;
					HeightRequest = CheckBox.Height * numberLines;
				}
			};
		}
		#endregion
	}
}
