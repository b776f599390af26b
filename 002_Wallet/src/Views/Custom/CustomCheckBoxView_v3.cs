using System;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	/// <summary>
	/// Plain checkbox with a text label: no link, no error label, no height fixing.
	/// </summary>
	public class CustomCheckBoxView_v3 : CustomStackLayout
	{
		public string ValidationErrorMessage;
		public XLabs.Forms.Controls.CheckBox CheckBox { get; set; }

		public CustomCheckBoxView_v3(string text = null, string id = null, string pageId = null) : base()
		{
			CheckBox = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
			CheckBox.WidthRequest = 30;

			var clbText = new CustomLabel(id, pageId)
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
			};

			var _formattedText = new FormattedString();
			// The span uses the given text (null or "": the label's resolved text) and copies the
			// label's font and size, overriding the colour. Setting FormattedText makes this span what the label shows.
			var customSpanLabelItem = new Span()
			{
				FontFamily = clbText.FontFamily,
				FontSize = clbText.FontSize,
				TextColor = Xamarin.Forms.Color.FromHex(ThemeManager.ConvertBlackToGreenColor("#000000")),
				Text = string.IsNullOrEmpty(text) ? clbText.Text : text
			};

			_formattedText.Spans.Add(customSpanLabelItem);
			clbText.FormattedText = _formattedText;

			var _tapGestureRecognizer = new TapGestureRecognizer();
			// We could set the IsEnabled property of the recognizer based on network connectivity
			_tapGestureRecognizer.Command = new Command((obj) =>
			{
				// Tapping the text toggles the checkbox, as tapping the box does.
				CheckBox.Checked = !CheckBox.Checked;
			});
			clbText.GestureRecognizers.Add(_tapGestureRecognizer);

			ControlId = id;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			VerticalOptions = LayoutOptions.StartAndExpand;
			Orientation = StackOrientation.Horizontal;

			// CheckBox
			Children.Add(CheckBox);

			// label
			Children.Add(clbText);

			CheckBox.VerticalOptions = LayoutOptions.Start;
			clbText.VerticalOptions = LayoutOptions.Start;

			SizeChanged += (s, e) =>
			{

			};
		}
	}
}
