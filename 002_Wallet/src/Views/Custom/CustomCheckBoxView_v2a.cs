/*
 * Builds a checkbox row whose text column, holding the label and the error label, is shown only
 * when isShowCheckBoxLb is true. The label has two spans: the content with the link text and every
 * period removed, followed by the link text underlined. A tap anywhere on the label calls actTap
 * with the view id and linkURL. The span colours come from hex values passed through ThemeManager.
 * The row height is fixed once at two and a half checkbox heights.
 */
using System;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{

    /// <summary>
    /// T&Cs checkbox
    /// </summary>
    public class CustomCheckBoxView_v2a : CustomStackLayout
    {

        /// <summary>
        /// Guards the one-time height set in the SizeChanged handler.
        /// </summary>
        bool isSizeChanged = false;

        public string ValidationErrorMessage;
        public XLabs.Forms.Controls.CheckBox CheckBox { get; set; }
        public Wallet.Views.CustomControl.CustomSpannableLabel Label { get; set; }
        public CustomLabel lbError { get; set; }

        public CustomCheckBoxView_v2a(bool isEmbeddedPage = false, string text = null,
                                        string linkText = null,
                                        string linkURL = null,
                                        Action<string, string> actTap = null,
                                        string id = null,
                                        string pageId = null,
                                        bool isHideImageCheckBox = false,
										bool isShowCheckBoxLb=false) : base()
        {
    
           
            CheckBox = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
            CheckBox.WidthRequest = 30;

            string _contentText = text ?? "Agree to terms & conditions of the Northwind+ programme";

            // Trimmed so that spaces around the argument neither stop it matching the content nor
            // pad the underlined span.
            string _linkText = linkText?.Trim() ?? "terms & conditions";
            var _viewId = id ?? "";


            //the CheckBox label
            var _custLbContact = new CustomLabel("CheckBoxLabel", "CommonPage")
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalTextAlignment = TextAlignment.Start
            };

            var _formattedText = new FormattedString();

            //devide text for underline link
            if (!string.IsNullOrEmpty(_linkText))
            {
                // With the content "Agree to the terms & conditions." and the link text "terms &
                // conditions", this leaves "Agree to the ", and the underlined span then adds the
                // link at the end. The link span is appended even when the link text does not
                // occur in the content. An empty link text leaves the content unchanged, periods
                // included.
                _contentText = _contentText.Replace(_linkText, "");
                _contentText = _contentText.Replace(".", "");
            }
            var customSpanLabelItem = new Span()
            {
                FontFamily = _custLbContact.FontFamily,
                FontSize = _custLbContact.FontSize,
                TextColor = Xamarin.Forms.Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#323232")),
                Text = _contentText
            };

            _formattedText.Spans.Add(customSpanLabelItem);

            //part with _linkText is underline
            var customSpanLabelItemUnderline = new Span()
            {
                FontFamily = _custLbContact.FontFamily,
                FontSize = _custLbContact.FontSize,
                TextColor = Xamarin.Forms.Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
                Text = _linkText,
                TextDecorations = TextDecorations.Underline
            };

            _formattedText.Spans.Add(customSpanLabelItemUnderline);

            _custLbContact.FormattedText = _formattedText;

            var _tapGestureRecognizer = new TapGestureRecognizer();
            // We could set the IsEnabled property of the recognizer based on network connectivity
            _tapGestureRecognizer.Command = new Command((obj) =>
            {
                // Execute your method here.
                actTap?.Invoke(_viewId, linkURL);
            });
            _custLbContact.GestureRecognizers.Add(_tapGestureRecognizer);



            ControlId = id;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.StartAndExpand;
            Orientation = StackOrientation.Horizontal;

            // CheckBox
            Children.Add(CheckBox);

            // wrap label,txCusCheckboxError into layout
            var layoutAdLb_Err = new CustomStackLayout() { Orientation = StackOrientation.Vertical, Spacing = 0 };
            Children.Add(layoutAdLb_Err);

			// label
			layoutAdLb_Err.Children.Add(_custLbContact);
			// Hides the label and the error together by default; the checkbox itself stays
			// visible.
			layoutAdLb_Err.IsVisible = isShowCheckBoxLb;

            // add lbError
            lbError = new CustomLabel()
            {
                Text = "",
                TextColor = Color.Red,
                IsVisible = false
            };
            layoutAdLb_Err.Children.Add(lbError);

            // Only the checkbox width is zeroed; the checkbox stays in the row.
            if (isHideImageCheckBox)
            {
                CheckBox.WidthRequest = 0;
                Spacing = 0;
            }

            CheckBox.VerticalOptions = LayoutOptions.Start;
            _custLbContact.VerticalOptions = LayoutOptions.Start;

            // Fixed 2.5 multiplier: a checkbox 20 high gives a row 50 high. The body runs only on
            // the first size change.
            SizeChanged += (s, e) =>
            {

                if (!isSizeChanged)
                {
                    isSizeChanged = true;
                    this.HeightRequest = CheckBox.Height * 2.5;
                }
            };
        }

    }
}
