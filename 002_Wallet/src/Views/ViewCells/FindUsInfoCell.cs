/*
 * Shows one store as a list cell: its name, address, phone and WhatsApp numbers, and its distance.
 * The constructor builds the controls through the static CreateMainLayout, which hands each label
 * back through out parameters. It then wires the taps to the FindUsViewModel. Whenever the cell is
 * bound to a StoreItemModel, OnBindingContextChanged fills the labels and stores PositionString,
 * which the tap handlers later pass on. The isNewStyle flag decides both the look and what a tap
 * does: the old style moves the map or reports a distance press, and the new style opens a detail
 * page.
 */
using System;
using System.Linq;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Helpers;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Wallet.Utils;

namespace Wallet.Views.ViewCells
{
	public class FindUsInfoCell : ViewCell
	{
		CustomLabel storeAddressLabel;
		CustomLabel storeNameLabel;
		CustomLabel phoneNumberLabel;
		CustomLabel whatsAppNumberLabel;
		CustomLabel distanceLabel;
		CustomButton storeInfoBtn;
		BoxView phoneTouchArea;
		public CallPressed CallPressedHandler;
		public DistancePressed DistancePressedHandler;
		/// <summary>
		/// Holds the Position text from the most recent binding. Both tap handlers pass it to the
		/// view model, so it is stale until a StoreItemModel has been bound.
		/// </summary>
		public string PositionString;
		private FindUsViewModel viewModel;
		private string pageId;
		private bool IsNewStyle = false;
		private bool HideMap = false;


		private string default_text = "";

		/// <summary>
		/// isNewStyle picks the tap behaviour and layout variant. HideMap only blanks the distance
		/// text during binding.
		/// </summary>
		public FindUsInfoCell(FindUsViewModel viewModel,
			string pageId,
			bool isNewStyle,
			bool HideMap)
		{
			this.pageId = pageId;
			this.viewModel = viewModel;
			this.IsNewStyle = isNewStyle;
			this.HideMap = HideMap;
			var stackLayout = CreateMainLayout("StoreLocator_ListViewCell",
				out storeNameLabel,
				out storeAddressLabel,
				out phoneNumberLabel,
				out whatsAppNumberLabel,
				out distanceLabel,
				out phoneTouchArea,
				out storeInfoBtn,
				pageId,
				shouldShowBottomLine: true,
				isNewStyle: IsNewStyle);
			// This lets the layout itself take input, so the cell-wide tap recognizer added below
			// can fire.
			stackLayout.InputTransparent = false;
			stackLayout.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command((obj) => {
				// This is a direct cast, so a binding context that is not a StoreItemModel throws
				// InvalidCastException here.
				var item = (StoreItemModel)BindingContext;
				if (!IsNewStyle)
				{
					// The address passed here is the label's current text, which
					// OnBindingContextChanged copied from the item.
					this.viewModel.HandleCellMoveMap(storeAddressLabel.Text, PositionString, item.StoreName?.Text);
				}
				else
				{
					this.viewModel.OpenFindUsDetailPage(item);
				}
			})});
			
			storeInfoBtn.Clicked += StoreInfoBtn_Clicked;

			// In the old style, this tap does nothing unless App.Instance.PermissionLocation is
			// set. In the new style it opens the same detail page as the cell-wide tap.
			phoneTouchArea.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(obj =>
				{
					var item = (StoreItemModel)BindingContext;
					if (!IsNewStyle)
					{
						if (App.Instance.PermissionLocation)
						{
							this.viewModel.HandleCellDistancePressed(storeAddressLabel.Text, PositionString, item.StoreName.Text);
					}
				}
				else
				{
					this.viewModel.OpenFindUsDetailPage(item);
				}
			})
		});

			View = stackLayout;
		}


		/// <summary>
		/// Builds the cell's layout without touching instance state, so any caller can reuse it.
		/// Every control the caller must fill later is returned through an out parameter.
		/// isNewStyle hides the info button and the column separator and shows a right-arrow image
		/// instead.
		/// </summary>
		public static CustomAbsoluteLayout CreateMainLayout(string layoutId,
			out CustomLabel storeNameLabel,
			out CustomLabel storeAddressLabel,
			out CustomLabel phoneNumberLabel,
			out CustomLabel whatsAppNumberLabel,
			out CustomLabel distanceLabel,
			out BoxView phoneTouchArea,
			out CustomButton storeInfoBtn,
			string pageId,
			bool shouldShowBottomLine = true,
			bool isNewStyle = false)
		{
			var stackLayout = new CustomAbsoluteLayout(layoutId, pageId);

			phoneTouchArea = new BoxView { Color = Color.Transparent };
			// X=1 proportional puts the strip flush against the right edge. It is 130 units wide
			// in absolute terms and, with height 1 proportional, spans the full cell height, which
			// places it over the distance column.
			stackLayout.Children.Add(phoneTouchArea, new Rectangle(1, 0, 130, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);

			if (Device.RuntimePlatform == Device.iOS && shouldShowBottomLine)
			{
				// This adds a full-width, one-unit-high line pinned to the bottom (Y=1
				// proportional), only on iOS and only when shouldShowBottomLine is true.
				stackLayout.Children.Add(new CustomBoxView("StoreInfoCell_CellSeparator", pageId), new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
			}

			var gridView = new Grid { ColumnSpacing = 0, VerticalOptions = LayoutOptions.Center };

			// The star widths split the row 3:1. For example, 400 units of width gives 300 for the
			// text column and 100 for the distance column.
			gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star) });
			gridView.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


			gridView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(95) });
			// One config lookup drives two things: whether the WhatsApp row is shown, and whether
			// the address label gets 80 or 60 units of height.
			var PhoneColumnVisible = App.Instance.appConfig.IsVisibleControl("StoreInfoCell_WhatsAppLabel", pageId);

			var grid_column0 = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness(10, 0, 0, 0),
				Spacing = 0
			};

			gridView.Children.Add(grid_column0, 0, 0);

			storeNameLabel = new CustomLabel("StoreInfoCell_StoreNameLabel", pageId)
			{
				Text = "Store name",
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				MaxLines = 1,
				Margin = new Thickness(0,2,0,5)

			};
			grid_column0.Children.Add(storeNameLabel);

			storeAddressLabel = new CustomLabel("StoreInfoCell_StoreAddressLabel", pageId)
			{
				Text = "Store address",
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start,
				MaxLines = 2,
				HeightRequest = PhoneColumnVisible ? 80 : 60
			};

			grid_column0.Children.Add(storeAddressLabel);

			var bottomViewStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.End,
				Spacing = 0,
				Margin = new Thickness(0, 0, 0, 2)
			};

			grid_column0.Children.Add(bottomViewStackLayout);


			var phoneStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.End,
			};

			bottomViewStackLayout.Children.Add(phoneStackLayout);

			var phoneLabel = new CustomLabel("StoreInfoCell_PhoneLabel", pageId) { VerticalOptions = LayoutOptions.Center };
			phoneStackLayout.Children.Add(phoneLabel);

			phoneNumberLabel = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId)
			{
				Text = "",
				VerticalOptions = LayoutOptions.Center
			};
			phoneStackLayout.Children.Add(phoneNumberLabel);

			var whatsAppStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.Fill,
				IsVisible = PhoneColumnVisible,
				Margin = new Thickness(0, 0, 0, 0)
			};
			bottomViewStackLayout.Children.Add(whatsAppStackLayout);

			// This label takes the phone label's styling. Its text then comes from the WhatsApp
			// config entry, read through a temporary CustomLabel.
			var whatsAppLabel = new CustomLabel("StoreInfoCell_PhoneLabel", pageId) { VerticalOptions = LayoutOptions.Center };
			whatsAppStackLayout.Children.Add(whatsAppLabel);
			whatsAppLabel.Text = new CustomLabel("StoreInfoCell_WhatsAppLabel", pageId).Text;

			whatsAppNumberLabel = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId)
			{
				Text = "",
				VerticalOptions = LayoutOptions.Center
			};
			whatsAppStackLayout.Children.Add(whatsAppNumberLabel);

			// The button's style comes from the "PopupButton" entry of "CommonPage", not from this
			// pageId. Its text is taken from the "StoreInfoCell_Button" entry just below.
			storeInfoBtn = new CustomButton("PopupButton", "CommonPage")
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.End,
				CornerRadius = 10,
				FontSize = 10,
				HeightRequest = 32,
				Margin = new Thickness(0, 0,10,5)
			};

			phoneStackLayout.Children.Add(storeInfoBtn);
			var event_call_2Label = new CustomLabel("StoreInfoCell_Button", pageId);
			storeInfoBtn.Text = event_call_2Label.Text;


			var grid_column1 = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 5, 0),
				Orientation = StackOrientation.Horizontal
			};


			gridView.Children.Add(grid_column1, 1, 0);


			var lineBoxView = new CustomBoxView("StoreInfoCell_Separator", pageId)
			{
				WidthRequest = 1,
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 15, 0, 15)
			};

			distanceLabel = new CustomLabel("StoreInfoCell_DistanceLabel", pageId)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				Text = "",
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			// The arrow image starts hidden and is shown only when isNewStyle is set.
			var nextpageButton = new Image
			{
				IsVisible = false,
				Source = ThemeHelper.ImageResourceForImageName("right_arrow.png")
			};

			grid_column1.Children.Add(lineBoxView);

			grid_column1.Children.Add(distanceLabel);

			grid_column1.Children.Add(nextpageButton);

			// The grid fills the whole absolute layout and is added after the touch strip.
			stackLayout.Children.Add(gridView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			if (isNewStyle)
			{
				storeInfoBtn.IsVisible = false;
				lineBoxView.IsVisible = false;
				nextpageButton.IsVisible = true;
			}

			return stackLayout;
		}

		/// <summary>
		/// Passes the currently bound StoreItemModel to the view model's store-info handler.
		/// </summary>
		private void StoreInfoBtn_Clicked(object sender, System.EventArgs e)
		{
			var context = (StoreItemModel)BindingContext;
			viewModel.ShowStoreInfo(context);
		}

		/// <summary>
		/// This runs every time the cell is bound or reused. A context that is not a StoreItemModel
		/// leaves every label holding its previous values.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var item = BindingContext as StoreItemModel;
			if (item != null)
			{
				default_text = item.Address?.Text;
				storeNameLabel.Text = item.StoreName?.Text;
				storeAddressLabel.Text = item.Address?.Text;
				phoneNumberLabel.Text = item.Phone?.Text;
				whatsAppNumberLabel.Text = item.WhatsAppPhone?.Text;
				if (HideMap)
				{
					distanceLabel.Text = "";
				}
				else if (item.Distance.Value == double.MaxValue || item.Distance.Value > Double.MaxValue / 2)
				{
					distanceLabel.Text = "";
				}
				else if (!LocationHelper.IsLocationAvailable())
				{
					distanceLabel.Text = "";
				}
				else
				{
					// The distance is rounded to two places and then formatted with "F". For
					// example, 3.14159 becomes "3.14" followed by the unit text. A negative result
					// is shown as blank.
					var distance = Math.Round(item.Distance.Value, 2);
					distanceLabel.Text = distance >= 0 ? $"{distance.ToString("F")} {Message.KilomentText}" : "";
				}

				// This is set last, so the tap handlers use the position of the item bound most
				// recently.
				PositionString = item.Position?.Text;
			}
		}
	}
}
