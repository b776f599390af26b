/*
 * Shows one store's details: a map centred on the store's pin, its name and address, a phone row,
 * an optional WhatsApp row and an HTML info block in a web view. BuildContentContainer reads
 * HideMap first and then builds the scroll layout, the map area and the detail controls. UpdateAll
 * then fills those controls from _storeItemModel and places the pin through AddPins. HideMap is
 * shared by building, pinning and OnAppearing, and storeMap stays null when the map is hidden or
 * fails to build, so map calls use null-conditional access.
 */
using Newtonsoft.Json;
using Plugin.Geolocator;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Wallet.Views
{
	public class FindUsDetailPage : HeaderBasePage<IFindUsDetailView, FindUsDetailViewModel>, IFindUsDetailView
	{
		/// <summary>
		/// Null when HideMap is set or when building the map threw in BuildMapLayout.
		/// </summary>
		private CustomMap storeMap;

		/// <summary>
		/// Radius around the store used by both AddPins and MoveToStoreAsync, so either path shows
		/// the same zoom.
		/// </summary>
		private const double mapZoomKM = 2.0;

		private const int mapHeight = 250;

		private AbsoluteLayout mainInfoContainer;

		private ContentView mapPlaceholder;

		StackLayout layout;

		StoreItemModel _storeItemModel = null;

		CustomLabel _lbStoreName;
		CustomLabel _lbAddress;
		CustomLabel _lbPhoneNumber;
		/// <summary>
		/// Created only when app config shows the WhatsApp control for this page, otherwise it
		/// stays null and UpdateAll skips it.
		/// </summary>
		CustomLabel _lbWhatsApp;

		WebView webView;

		/// <summary>
		/// Set from config in BuildContentContainer before any map code runs; when true, no map is
		/// built, pinned or opened.
		/// </summary>
		bool HideMap = false;

		protected override string pageId
		{
			get
			{
				return "FindUsDetailPage";
			}
		}

		/// <summary>
		/// Logs the store view by name, then fills the controls, which must already exist because
		/// UpdateAll dereferences the web view and labels without null checks.
		/// </summary>
		public FindUsDetailPage(StoreItemModel storeItemModel)
		{
			_storeItemModel = storeItemModel;

			TrackingManager.GetInstance().Action_ViewStore(storeItemModel.StoreName.Text);

			UpdateAll();
		}

		/// <summary>
		/// With no model, UpdateAll leaves every control empty and no pin is placed.
		/// </summary>
		public FindUsDetailPage()
		{

		}

		protected override bool ShouldShowMenuButton()
		{
			return false;
		}

		protected override bool ShouldShowTopRightButton()
		{
			return false;
		}

		public override IFindUsDetailView GetMvvmView()
		{
			return this;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Reopens the info window of the most recently added pin each time the page appears;
			// with no pins, LastOrDefault passes null.
			if (!HideMap)
			{
				storeMap?.ShowInfoWindow(storeMap?.Pins.LastOrDefault());
			}
		}

		///**
		// * Show all UI based on model
		// */
		public void UpdateAll()
		{
			var storeModel = _storeItemModel;

			if (storeModel != null)
			{
				// When StoreInfo is null the web view gets a source whose Html is null.
				webView.Source = new HtmlWebViewSource { Html = _storeItemModel.StoreInfo?.Html.WrappedByFontFamilyDiv_WebViewSpecial() };

				_lbStoreName.Text = storeModel.StoreName?.Text ?? "";
				// An empty name hides its label, so the address becomes the first visible line of
				// the block.
				if (String.IsNullOrEmpty(_lbStoreName.Text))
				{
					_lbStoreName.IsVisible = false;
				}
				_lbAddress.Text = storeModel.Address?.Text;
				_lbPhoneNumber.Text = storeModel.Phone?.Text;

				if (_lbWhatsApp != null)
				{
					_lbWhatsApp.Text = storeModel.WhatsAppPhone?.Text;
				}

				AddPins();
			}
		}

		private void AddPins()
		{
			if (HideMap)
			{
				return;
			}
			// clear out old stuff
			storeMap?.Pins.Clear();

			var storeModel = _storeItemModel;
			// Position text is "latitude,longitude"; "12.5, 45.25" gives latitude 12.5 and
			// longitude 45.25, and any later parts are ignored. Text without a comma returns here
			// after the pins were cleared, leaving an empty map. Parsing uses the invariant
			// culture, so the decimal point is a dot whatever the device locale; non-numeric text
			// throws out of AddPins and UpdateAll.
			var coordinates = storeModel.Position.Text.Split(',');
			if (coordinates.Length < 2)
			{
				return;
			}
			var pinLatitude = float.Parse(coordinates[0].Trim(), CultureInfo.InvariantCulture);
			var pinLongitude = float.Parse(coordinates[1].Trim(), CultureInfo.InvariantCulture);
			var pinPosition = new Position(pinLatitude, pinLongitude);
			var pinLabel = storeModel.StoreName?.Text ?? "";
			var pinAddress = storeModel.Address?.Text ?? "";
			var storePin = new Pin
			{
				Type = PinType.SearchResult,
				Position = pinPosition,
				Label = pinLabel,
				Address = pinAddress,
			};
			storeMap?.Pins.Add(storePin);
			// Centres the map on the pin with a 2 km radius, replacing the zero-radius start span
			// set in BuildMapLayout.
			storeMap?.MoveToRegion(MapSpan.FromCenterAndRadius(pinPosition, Xamarin.Forms.Maps.Distance.FromKilometers(mapZoomKM)));
			storeMap?.ShowInfoWindow(storePin);
		}


		protected override void BuildContentContainer()
		{
			base.BuildContentContainer();

			// Reads whether the "HideGoogleMap" control is visible in this page's config; this
			// must run before BuildSubviews because BuildMapLayout returns early on it.
			HideMap = new CustomStackLayout("HideGoogleMap", pageId).IsVisible;

			ScrollView scrollView = new ScrollView()
			{
				VerticalScrollBarVisibility = ScrollBarVisibility.Never
			};
			this.layout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
			};
			scrollView.Content = this.layout;
			this.contentContainer.Children.Add(scrollView);
			this.BuildSubviews();
		}

		private void BuildSubviews()
		{
			this.contentContainer.ControlId = "ContentContainer";
			this.contentContainer.PageId = this.pageId;
			this.contentContainer.ApplyTheme();
			// Map first, so it sits at the top of the scroll layout above the name, contact grid,
			// separator and web view.
			this.BuildMapLayout();
			this.BuildDetailContent();
		}

		/// <summary>
		/// Wraps the single store in a list so the full map page opens with just this store.
		/// </summary>
		public async void HandleOpenMapNearestButton()
		{
			if (_storeItemModel != null)
			{
				IList<StoreItemModel> list = new List<StoreItemModel>();
				list.Add(_storeItemModel);
				await this.OpenMapPageAsync(list);
			}
		}

		public override void CallBackUpdateHeight()
		{
			base.CallBackUpdateHeight();
		}


		private void BuildDetailContent()
		{
			var StoreNameLayout = new CustomStackLayout("StoreNameLayout", pageId)
			{
				Orientation = StackOrientation.Vertical,
			};
			this.layout.Children.Add(StoreNameLayout);

			_lbStoreName = new CustomLabel("StoreInfoCell_StoreNameLabel", pageId)
			{
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(15, 5, 15, 5)
			};
			StoreNameLayout.Children.Add(_lbStoreName);

			// SHOW STORE ADDRESS
			_lbAddress = new CustomLabel("StoreInfoCell_StoreAddressLabel", pageId)
			{
				LineBreakMode = LineBreakMode.WordWrap,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Start,
				Margin = new Thickness(15, 5, 15, 5)
			};
			StoreNameLayout.Children.Add(_lbAddress);

			Grid gridInfoLayout = new Grid()
			{
				ColumnSpacing = 0,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(15, 15)
			};

			// Star sizes split the width 2:1, giving the caption column two thirds and the number
			// column one third.
			gridInfoLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			gridInfoLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			this.layout.Children.Add(gridInfoLayout);

			// seperator
			var separator = new BoxView()
			{
				Color = Color.FromHex("#cbcbcb"),
				HeightRequest = 1,
			};
			// Added after the grid, so the line sits between the contact rows and the web view.
			this.layout.Children.Add(separator);


			var storePhoneCode = new CustomLabel("StoreInfoCell_PhoneLabel", pageId)
			{
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center
			};
			gridInfoLayout.Children.Add(storePhoneCode, 0, 0);


			StackLayout stacklayoutFix = new StackLayout
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal
			};
			gridInfoLayout.Children.Add(stacklayoutFix, 1, 0);

			_lbPhoneNumber = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId);
			stacklayoutFix.Children.Add(_lbPhoneNumber);


			var packageName = Hardware.GetPackageName();
			// For these two package names only, the phone number is drawn in grey.
			if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
			{
				_lbPhoneNumber.TextColor = Color.FromHex("#7d7d7d");
			}

			if (App.Instance.appConfig.IsVisibleControl("StoreInfoCell_WhatsAppLabel", pageId))
			{
				// Uses the phone caption's style id, but the text is copied from a WhatsApp label
				// created only to read its configured text.
				var storeWhatsAppCode = new CustomLabel("StoreInfoCell_PhoneLabel", pageId)
				{
					HorizontalTextAlignment = TextAlignment.Start,
					VerticalTextAlignment = TextAlignment.Center
				};
				gridInfoLayout.Children.Add(storeWhatsAppCode, 0, 1);
				storeWhatsAppCode.Text = new CustomLabel("StoreInfoCell_WhatsAppLabel", pageId).Text;

				var stacklayoutFixWhatsApp = new StackLayout
				{
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal
				};
				gridInfoLayout.Children.Add(stacklayoutFixWhatsApp, 1, 1);

				_lbWhatsApp = new CustomLabel("StoreInfoCell_PhoneNumberLabel", pageId);
				stacklayoutFixWhatsApp.Children.Add(_lbWhatsApp);

				if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
				{
					_lbWhatsApp.TextColor = Color.FromHex("#7d7d7d");
				}

				var tapGestureWhatsApp = new TapGestureRecognizer();
				tapGestureWhatsApp.Tapped += (s, e) =>
				{
					// Reads the label text at tap time, so it uses the number UpdateAll set.
					WhatsAppUtils.GetInstance().ChatWithEmptyMsg(_lbWhatsApp.Text);
				};
				stacklayoutFixWhatsApp.GestureRecognizers.Add(tapGestureWhatsApp);
			}

			// The arrow is added to the phone row but starts hidden.
			Image imArr = new Image
			{
				Source = ThemeHelper.ImageResourceForImageName("right_arrow.png"),
				IsVisible = false
			};
			var iconLabel = imArr;
			stacklayoutFix.Children.Add(iconLabel);

			this.webView = new WebView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill,
				HeightRequest = 500,
				Margin = new Thickness(15, 10)
			};
			this.layout.Children.Add(this.webView);

			var tapGestureCall = new TapGestureRecognizer();
			// Reads address and phone from the model at tap time rather than from the labels.
			tapGestureCall.Tapped += (s, e) =>
			{
				this.MakeCall(this._storeItemModel.Address?.Text, this._storeItemModel.Phone?.Text);
			};

			stacklayoutFix.GestureRecognizers.Add(tapGestureCall);
		}

		private void BuildMapLayout()
		{
			// The fixed-height container is always added, and only hidden when HideMap is set, so
			// the layout order stays the same.
			this.mainInfoContainer = new AbsoluteLayout { HeightRequest = mapHeight };
			this.layout.Children.Add(this.mainInfoContainer);
			if (HideMap)
			{
				mainInfoContainer.IsVisible = false;
				return;
			}
			try
			{
				this.mapPlaceholder = new ContentView();
				this.mainInfoContainer.Children.Add(this.mapPlaceholder, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

				var map_image = new Image
				{
					WidthRequest = 40,
					HeightRequest = 40,
					Margin = new Thickness(5, 5),
					Source = ThemeHelper.ImageResourceForImageName("icon_full_map.png"),
					BackgroundColor = Color.Transparent
				};
				// PositionProportional places the icon at x 0 and y 1, the bottom-left corner,
				// while its 40 by 40 size stays absolute.
				this.mainInfoContainer.Children.Add(map_image, new Rectangle(0, 1, 40, 40), AbsoluteLayoutFlags.PositionProportional);

				var tapGesture = new TapGestureRecognizer();
				tapGesture.Tapped += (s, e) =>
				 {
					 HandleOpenMapNearestButton();
				 };
				map_image.GestureRecognizers.Add(tapGesture);

				// Starts at a fixed centre with zero radius; AddPins moves the view to the store
				// once the model is applied.
				this.storeMap = new CustomMap(new MapSpan(new Position(1.351616, 103.808053), 0, 0))
				{
					IsShowingUser = true
				};
				storeMap.SetVisibleRegion(new MapSpan(new Position(1.351616, 103.808053), 0, 0));
				this.mapPlaceholder.Content = this.storeMap;
			}
			catch (Exception ex)
			{
				// On failure the exception is reported and a popup is shown; storeMap stays null,
				// so later map calls do nothing.
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();

				this.ShowPopupMessage(Message.RequireGGService);
			}
		}

		/// <summary>
		/// Returns a layout whose single centred label, handed back through the out parameter,
		/// fills the whole layout.
		/// </summary>
		private CustomAbsoluteLayout CreateTitleLayout(out CustomLabel label, string layoutId, string labelId)
		{
			var absoluteLayout = new CustomAbsoluteLayout(layoutId, this.pageId);
			label = new CustomLabel(labelId, this.pageId)
			{
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
			};
			absoluteLayout.Children.Add(label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			return absoluteLayout;
		}

		/// <summary>
		/// Opens a map page built from one address, position string and brand name.
		/// </summary>
		public async Task OpenMapPageAsync(string address, string positionString, string brandName)
		{
			var mapPage = new MapPage(address, positionString, brandName);
			await this.OpenPageAsync(mapPage);
		}


		/// <summary>
		/// Parses the position the same way AddPins does and moves the view to it, but does not add
		/// the pin to the map's Pins, and runs synchronously despite its name.
		/// </summary>
		public void MoveToStoreAsync(string address, string positionString, string brandName)
		{
			var coordinates = positionString.Split(',');
			if (coordinates.Length < 2)
			{
				return;
			}
			var pinLatitude = float.Parse(coordinates[0].Trim(), CultureInfo.InvariantCulture);
			var pinLongitude = float.Parse(coordinates[1].Trim(), CultureInfo.InvariantCulture);
			var pinPosition = new Position(pinLatitude, pinLongitude);
			var storePin = new Pin
			{
				Type = PinType.SearchResult,
				Position = pinPosition,
				Label = brandName,
				Address = address,
			};

			storeMap?.MoveToRegion(MapSpan.FromCenterAndRadius(pinPosition, Xamarin.Forms.Maps.Distance.FromKilometers(mapZoomKM)));
			storeMap?.ShowInfoWindow(storePin);

		}
		/// <summary>
		/// Opens a map page showing every store in the list.
		/// </summary>
		public async Task OpenMapPageAsync(IList<StoreItemModel> listItems)
		{
			var mapPage = new MapPage(listItems);
			await this.OpenPageAsync(mapPage);
		}

		///**
		// * Make a calling action to the store phone number
		// */
		public void MakeCall(string address, string number)
		{
			// Hands the address and number to WalletExtension.MakePhoneCall along with this page.
			WalletExtension.MakePhoneCall(address, number, this);
		}
	}
}
