/*
 * Shows one scan-history entry as a card: a photo square on the left, and the brand, SKU, date and
 * a check-availability button on the right. Each cell creates its own StockInfoViewModel and binds
 * itself as that model's view. Tapping the photo square asks the view model for a picture, and the
 * result comes back through TakeAPictureFinished. Binding a ScanForSizeResponse fills the labels
 * and image. The check button regenerates the response ID, gets the location and opens
 * StockInfoPage. The page's loading overlay is driven through the ShowPageLoadingScreen event.
 */
using System;
using System.Linq;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views.ViewCells
{
	public class ScanHistoryViewCell : ViewCell, IStockInfoView, IHeaderBasePageView, MvvmView
	{
		public string PageId;
		CachedImage avatarImage;

		/// <summary>
		/// This is raised with (show, message) around the availability check. The optional
		/// constructor action is its only subscriber added here, and invocation uses ?. so a null
		/// action is harmless.
		/// </summary>
		public event Action<bool, string> ShowPageLoadingScreen;
		CustomStackLayout takeAPicture;
		StockInfoViewModel viewModel;
		ScanForSizeResponse scanForSizeResponse;
		CustomLabel brandName, productSKU, storeCreatedDate;
		CustomButton checkButton;
		public ScanHistoryViewCell(Action<bool, string> showLoadingAction = null, string pageId = null)
		{
			this.PageId = pageId;
			this.ShowPageLoadingScreen += showLoadingAction;
			// Because the cell binds itself as the view, the view model's view callbacks such as
			// TakeAPictureFinished land on this cell.
			this.viewModel = new StockInfoViewModel();
			this.viewModel.BindView(this);

			var mainPanel = new CustomCardView()
			{
				CornerRadius = 5,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = 10
			};

			var content = new CustomStackLayout()
			{
				VerticalOptions = LayoutOptions.Center,
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			content.Children.Add(CreateCameraArea());
			content.Children.Add(CreateItemDetailArea());
			mainPanel.Content = content;
			this.View = mainPanel;
		}

		/// <summary>
		/// These interface members are left empty, so the view model's calls to them have no
		/// visible effect in the cell.
		/// </summary>
		public void DisplayLoadError(Error err)
		{
		}

		public void ShowLoading(bool isShow)
		{
		}

		public void ShowLoadingScreen(bool show, string message = null)
		{
		}

		public void ShowWebView(string url, string title = null)
		{
		}

		/// <summary>
		/// Switches between the placeholder and the photo, showing the photo only for a non-empty
		/// path. The ID is regenerated only when the path is new. That is why re-showing the stored
		/// path from OnBindingContextChanged keeps the ID. scanForSizeResponse must already be
		/// bound before a non-empty path arrives.
		/// </summary>
		public void TakeAPictureFinished(string imagePath)
		{
			if (!string.IsNullOrEmpty(imagePath))
			{
				takeAPicture.IsVisible = false;
				avatarImage.IsVisible = true;
				avatarImage.Source = imagePath;
			}
			else
			{
				takeAPicture.IsVisible = true;
				avatarImage.IsVisible = false;
			}

			if (!string.IsNullOrEmpty(imagePath) && !imagePath.Equals(scanForSizeResponse.ImagePath))
			{
				scanForSizeResponse.ImagePath = imagePath;
                scanForSizeResponse.ID = CommonUtils.GenerateID(scanForSizeResponse.ID);
			}
		}

		View CreateCameraArea()
		{
			// The area is a fixed 140x140 square. The photo and the placeholder both fill it, and
			// TakeAPictureFinished keeps just one of them visible.
			var cameraAreaView = new AbsoluteLayout();
			cameraAreaView.WidthRequest = 140;
			cameraAreaView.HeightRequest = 140;

			avatarImage = new CachedImage
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Aspect = Aspect.AspectFill


			};
			cameraAreaView.Children.Add(avatarImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			takeAPicture = new CustomStackLayout()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0
			};
			takeAPicture.Children.Add(new CustomImage("Stock_Info_Take_Picture", PageId)
			{
				HeightRequest = 40,
				Margin = 5
			});
			takeAPicture.Children.Add(new Custom.CustomLabel("SnapPicLabel", PageId)
			{ TextColor = Color.DarkGray, Margin = 5, FontSize = 13, HorizontalTextAlignment = TextAlignment.Center });
			cameraAreaView.Children.Add(takeAPicture, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			cameraAreaView.Effects.Add(new BorderColorEffect { BorderWidth = 1, Color = Color.LightGray });
			var reg = new TapGestureRecognizer();
			reg.Tapped += (sender, e) =>
			{
				TapManager.GetInstance().AllowOneShortDuration(() =>
				{
					viewModel.TakeAPictureAsync();
				});
			};
			cameraAreaView.GestureRecognizers.Add(reg);
			return cameraAreaView;
		}

		View CreateItemDetailArea()
		{
			var itemDetailArea = new CustomStackLayout()
			{

				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				Margin = new Thickness(10, 0, 0, 0)
			};
			brandName = new CustomLabel("CustomLabel", PageId);
			itemDetailArea.Children.Add(brandName);
			productSKU = new CustomLabel("ProductSKULabel", PageId);
			itemDetailArea.Children.Add(productSKU);
			storeCreatedDate = new CustomLabel("StoreCreatedDateLabel", PageId)
			{
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			itemDetailArea.Children.Add(storeCreatedDate);
			checkButton = new CustomButton("CheckAvailButton", PageId)
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				HeightRequest = 40
			};
			itemDetailArea.Children.Add(checkButton);
			checkButton.Clicked += CheckButton_Clicked;

			return itemDetailArea;
		}

		/// <summary>
		/// Regenerates the response ID before the page opens. The page can open on two paths:
		/// inside the callback given to Hardware.IsGrantedLocationPermission, or directly when that
		/// call returns true. Both paths fetch the location, open StockInfoPage with the response
		/// and the position, and then hide the page loading screen.
		/// </summary>
		private async void CheckButton_Clicked(object sender, EventArgs e)
		{
			viewModel.View.ShowLoadingScreen(true);
			ShowPageLoadingScreen?.Invoke(true, Message.CheckingAvailFromCell);
            scanForSizeResponse.ID = CommonUtils.GenerateID(scanForSizeResponse.ID);

			bool result = Hardware.IsGrantedLocationPermission(async (isGranted) =>
			{
				var position = await LocationHelper.GetLocation();
				await viewModel.OpenPageAsync(new StockInfoPage(scanForSizeResponse, position));
				ShowPageLoadingScreen?.Invoke(false, null);
			});
			if (result)
			{
				var position = await LocationHelper.GetLocation();
				await viewModel.OpenPageAsync(new StockInfoPage(scanForSizeResponse, position));
				ShowPageLoadingScreen?.Invoke(false, null);
			}
		}

		/// <summary>
		/// The as-cast assumes the context is a ScanForSizeResponse. The labels change only when
		/// StockBalances is non-empty, so a reused cell otherwise keeps its old text. The brand
		/// comes from the first detail of the first balance, and the SKU label shows that balance's
		/// Description. The date is written as two-digit day, two-digit month and four-digit year.
		/// </summary>
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext != null)
			{
				scanForSizeResponse = BindingContext as ScanForSizeResponse;
				TakeAPictureFinished(scanForSizeResponse.ImagePath);
				if (scanForSizeResponse.StockBalances.Count > 0)
				{
					brandName.Text = scanForSizeResponse.StockBalances[0].Details.Count > 0 ? scanForSizeResponse.StockBalances[0].Details[0].BrandName : string.Empty;
					productSKU.Text = scanForSizeResponse.StockBalances.Count > 0 ? scanForSizeResponse.StockBalances[0].Description : string.Empty;
					storeCreatedDate.Text = $"Date: {scanForSizeResponse.StockUpdateTime.ToString("dd/MM/yyyy")}";
				}

			}
		}

		/// <summary>
		/// These are also left empty; they exist only to satisfy the view interfaces the cell
		/// implements.
		/// </summary>
		public void SetBorder(View view)
		{
		}

		public void ShowPopupMessage(string message, Action callbackOK = null, Action callbackCancel = null, string OK = "OK", string Cancel = "Cancel", string title = null)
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
