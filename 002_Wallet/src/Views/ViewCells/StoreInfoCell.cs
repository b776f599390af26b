/*
 * Shows one store as a list cell with its address, phone number and distance. The static
 * CreateMainLayout builds the absolutely positioned layout and returns the labels and a
 * transparent phone touch area through out parameters, so another view can build the same layout.
 * The constructor connects three taps to the StoreDetailViewModel. A tap on the whole cell sends
 * the address text and PositionString to the distance handler, a tap on the address shows a popup,
 * and a tap on the phone area starts a call with the phone label's text. OnBindingContextChanged
 * copies a StoreItemModel into the labels, shortening the address and formatting the distance.
 */
using System;
using Xamarin.Forms;
using Wallet.ViewModels;
using Wallet.Models;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Plugin.CrossPlatformTintedImage.Abstractions;

namespace Wallet.Views.ViewCells
{
    public class StoreInfoCell : ViewCell
    {
		public CallPressed CallPressedHandler;
		public DistancePressed DistancePressedHandler;
		CustomLabel storeAddressLabel, phoneNumberLabel, distanceLabel;
		BoxView phoneTouchArea;
		/// <summary>
		/// Set from store.Position.Text on each binding and sent along with the address when the
		/// cell is tapped.
		/// </summary>
		public string PositionString;
		private StoreDetailViewModel viewModel;
		private string pageId;
		/// <summary>
		/// Holds the full address, so the popup shows all of it even when the label is cut to 30
		/// characters.
		/// </summary>
		private string default_text = "";
        public StoreInfoCell(StoreDetailViewModel viewModel, string pageId)
        {
			this.pageId = pageId;
			this.viewModel = viewModel;

			var absoluteLayout = CreateMainLayout("StoreLocator_ListViewCell", out storeAddressLabel, out phoneNumberLabel, out distanceLabel, out phoneTouchArea, pageId);
            // The layout must receive input for the whole-cell tap recognizer to fire.
            absoluteLayout.InputTransparent = false;
			absoluteLayout.GestureRecognizers.Add(
				new TapGestureRecognizer
				{
					Command = new Command((obj) => 
					{
						// The address text here may already be shortened with " ...".
						viewModel.HandleCellDistancePressed(storeAddressLabel.Text, PositionString);
					})
				});

			storeAddressLabel.GestureRecognizers.Add(
				new TapGestureRecognizer
				{
					Command = new Command((obj) =>
					{
						viewModel.ShowPopupMessage(default_text);
					})
				});

			phoneTouchArea.GestureRecognizers.Add(
				new TapGestureRecognizer
				{
					Command = new Command((obj) => 
					{
						viewModel.HandleCellCallPressed(phoneNumberLabel.Text);
					})
				});

			View = absoluteLayout;
        }

        /// <summary>
        /// Positions are fixed layout units measured from the top-left, except for the distance
        /// block and the bottom line. shouldShowBottomLine only has an effect on iOS.
        /// </summary>
        public static CustomAbsoluteLayout CreateMainLayout(string layoutId, out CustomLabel storeNameLabel, out CustomLabel phoneNumberLabel, out CustomLabel distanceLabel, out BoxView phoneTouchArea, string pageId, bool shouldShowBottomLine = true)
		{
			var mainLayout = new CustomAbsoluteLayout(layoutId, pageId);

			var LEFT_MARGIN = 18;
			var ROW_MARGIN = 16;
			var LABEL_HEIGHT = 17;
			var ADDRESS_LABEL_WIDTH = 230;

			// On screens narrower than 375 units, the address column shrinks from 230 to 170.
			if (App.ScreenWidth < 375)
			{
				ADDRESS_LABEL_WIDTH = 170;
			}

			storeNameLabel = new CustomLabel("StoreInfoCell_StoreNameLabel", pageId)
			{
				Text = "Store description",
				LineBreakMode = LineBreakMode.TailTruncation
			};
			mainLayout.Children.Add(storeNameLabel, new Rectangle(LEFT_MARGIN, ROW_MARGIN, ADDRESS_LABEL_WIDTH, LABEL_HEIGHT));

			var PHONE_WIDTH = 42;
			var phoneTitle = new CustomLabel("StoreInfoCell_PhoneLabel", pageId)
			{
				Text = "Phone:"
			};

			// The second row starts at 16 + 17 = 33.
			var secondRowY = ROW_MARGIN + LABEL_HEIGHT;
			mainLayout.Children.Add(phoneTitle, new Rectangle(LEFT_MARGIN, secondRowY, PHONE_WIDTH, LABEL_HEIGHT));

			phoneNumberLabel = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId)
			{
				Text = ""
			};
			// The phone number starts at x = 18 + 42 = 60 and is 168 wide.
			mainLayout.Children.Add(phoneNumberLabel, new Rectangle(LEFT_MARGIN + PHONE_WIDTH, secondRowY, PHONE_WIDTH * 4, LABEL_HEIGHT));

			var separator = new CustomBoxView("StoreInfoCell_Separator", pageId)
			{
				WidthRequest = 1,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			distanceLabel = new CustomLabel("StoreInfoCell_DistanceLabel", pageId)
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				Text = "N/A",
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center
			};

			// PositionProportional with (1, 0.5) pins the block to the right edge, centred
			// vertically. It has a fixed width of 130 and a height of half the cell.
			mainLayout.Children.Add(new CustomStackLayout()
			{
				Orientation  = StackOrientation.Horizontal,
				Children = 
				{ 
					separator,
					distanceLabel 
				},
				Margin = new Thickness(0, 0, 15, 0),
				VerticalOptions = LayoutOptions.Center
			}, new Rectangle(1, 0.5, 130, 0.5), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional
			);

			// A transparent box with the same rectangle as the phone number, added after it so it
			// sits on top and catches the taps.
			phoneTouchArea = new BoxView {
				Color = Color.Transparent
			};
			mainLayout.Children.Add(phoneTouchArea, new Rectangle(LEFT_MARGIN + PHONE_WIDTH, secondRowY, PHONE_WIDTH * 4, LABEL_HEIGHT));
			if (Device.RuntimePlatform == Device.iOS && shouldShowBottomLine)
			{
				// Proportional Y of 1 and proportional width of 1 give a full-width line one unit
				// high along the bottom of the cell.
				mainLayout.Children.Add(new CustomBoxView("StoreInfoCell_CellSeparator", pageId), new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
			}
			return mainLayout;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			var store = BindingContext as StoreItemModel;
			if (store == null)
			{
				return;
			}

			default_text = store.Address?.Text;
			storeAddressLabel.Text = store.Address?.Text;
			// For example, a 42-character address is shown as its first 30 characters followed by
			// " ...".
			if (storeAddressLabel.Text != null && storeAddressLabel.Text.Length > 30)
			{
				storeAddressLabel.Text = $"{storeAddressLabel.Text.Substring(0, 30)} ...";
			}

			phoneNumberLabel.Text = store.Phone?.Text;
            // Any distance above this bound is shown as "N/A".
            if (store.Distance.Value > 9.2233720368547758E+18)
            {
                distanceLabel.Text = "N/A";
            }
            else
            {
                // The value is rounded to two places, then formatted with "F" and " km"; for
                // example, 3.456 becomes "3.46 km". Negative distances are shown as "N/A".
                double distanceValue = Math.Round(store.Distance.Value, 2);
                distanceLabel.Text = distanceValue >= 0 ? distanceValue.ToString("F") + " km" : "N/A";
            }
			PositionString = store.Position.Text;
        }
    }
}
