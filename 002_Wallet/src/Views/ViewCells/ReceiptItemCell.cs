/*
 * Shows one receipt row with the capture date, the status, an amount for approved receipts, and an
 * arrow. The constructor builds the controls, and OnBindingContextChanged fills them from a
 * ReceiptResponse and keeps that receipt in my_receipt_item. Tapping the status label passes the
 * stored receipt's QualifiedStatus and Comment to DiscardCallBack. This happens only when the
 * receipt's status is "Discarded", which the row displays as "Rejected".
 */
using System;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Xamarin.Forms;

namespace Wallet.Views.ViewCells
{
    public class ReceiptItemCell : ViewCell
    {
		/// <summary>
		/// The receipt bound most recently. The tap handler reads it, so it must always match the
		/// current binding context.
		/// </summary>
		private ReceiptResponse my_receipt_item;
		CustomLabel scannedDateLabel;
		CustomSpannableLabel statusLabel;
		CustomLabel amountLabel;

		/// <summary>
		/// Set by whoever owns the cell. While it is null, taps on the status do nothing.
		/// </summary>
		public Action<string,string> DiscardCallBack;

		public string ImageName {
			get; 
			set;
		}

		public DateTime? CapturedDate {
			get;
			set;
		}

		/// <summary>
		/// Copies its font size and text color from scannedDateLabel, so it must run after that
		/// label exists, as the constructor ensures.
		/// </summary>
		CustomSpannableLabel CreateStatusLabel ()
		{
			// The highlighted word "Rejected" matches the text shown for discarded receipts, so
			// only those get the bold, underlined, blue styling.
			var status = new CustomSpannableLabel("SpecialSpanLabel") {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = scannedDateLabel.FontSize,
				TextColor = scannedDateLabel.TextColor,
				Text = "",
				HighLightUnderline = true,
				HighLightBold = true,
				HighLightText = "Rejected",
				HighLightColor = Color.Blue,
			};

			// On iOS the tap is caught by a gesture recognizer, and on other platforms by
			// SpannableOnClickedDelegate. Both paths run the same status check.
			if (Device.iOS.Equals (Device.RuntimePlatform)) {
				var tappedGestureRecognizer = new TapGestureRecognizer {
					Command = new Command (() => {
						CheckToInvokeDiscardCallback();
					})
				};
				status.GestureRecognizers.Add (tappedGestureRecognizer);
			}
			else{
			status.SpannableOnClickedDelegate = (view) => {
				CheckToInvokeDiscardCallback();
				};
			}

			return status;
		}

		private void CheckToInvokeDiscardCallback()
		{
			// The status is compared ignoring case under the current culture.
			if (my_receipt_item != null && my_receipt_item.ReceiptStatus.Equals("Discarded",StringComparison.CurrentCultureIgnoreCase))
			{
				if(DiscardCallBack != null)
				{
					DiscardCallBack(my_receipt_item.QualifiedStatus, my_receipt_item.Comment);
				}
			}
		}

        public ReceiptItemCell(string pageId)
        {
			scannedDateLabel = new CustomLabel("ReceiptCell_ScannedDateLabel", pageId)
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
			};

			// Must come after scannedDateLabel is assigned, because CreateStatusLabel reads its
			// styling.
			statusLabel = CreateStatusLabel ();

			amountLabel = new CustomLabel("ReceiptCell_AmountLabel", pageId)
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};

			var arrowImg = new CustomImage (){
				HeightRequest = 25,
				WidthRequest = 30,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Source = ThemeHelper.ImageResourceForImageName("arrow.png")
			};

			var backgroundStack = new CustomStackLayout("ReceiptCell_Background", pageId)
            {
				Margin = new Thickness(10, 0, 10, 4),
				Padding = new Thickness(3, 0, 3, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = {
					scannedDateLabel,
					statusLabel,
					amountLabel,
					arrowImg
				}
            };
            View = backgroundStack;
        }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged ();

			// A null context returns early and keeps the previous receipt and texts.
			if(BindingContext == null){
				return;
			}

			var receipt = BindingContext as ReceiptResponse;
			if(receipt == null){
				// Clearing the stored receipt stops a tap on a reused cell from reporting the
				// receipt it showed before.
				my_receipt_item = null;
				return;
			}

			my_receipt_item = receipt;
			CapturedDate = receipt.ReceiptCaptureDate;
			ImageName = receipt.ImageName;
			// A null capture date is shown as "N/A".
			string CaptureDateStr = receipt.ReceiptCaptureDate?.ToString(DateTimeExtension.DateAndTimeFormat) ?? "N/A";
			scannedDateLabel.Text = CaptureDateStr;
			// "Discarded" is displayed as "Rejected". Any other status is shown as it is.
			statusLabel.Text = receipt.ReceiptStatus.Equals("Discarded")? "Rejected" : receipt.ReceiptStatus;

			// For example, currency code "USD" and Amount 12.5 give "USD 12.5". For any other
			// status the amount text is cleared.
			if (receipt.ReceiptStatus.Equals("Approved")) {
				amountLabel.Text = string.Format ("{0} {1}", App.Instance.appConfig.CurrencyCode, receipt.Amount.ToString());
				amountLabel.IsVisible = true;
			} else {
				amountLabel.Text = "";
			}
		}
	}
}
