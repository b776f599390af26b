/*
 * Shows one image full screen with a close button and a busy spinner. The layout is built in the
 * constructor. Each time the page appears, LoadSingleImage shows a stored copy if one exists with
 * content. Otherwise it downloads the image through WalletService, saves it and then shows it.
 * PhotoView loads by file name, so the file has to be saved before ShowImage runs.
 */
using System;
using System.Threading.Tasks;
using PhotoViewerTest;
using Wallet.Helpers;
using Wallet.Models.Network;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet
{
	public class SingleImagePage : ContentPage
	{
		PhotoView _photoView;
		Image closeButton;
		SpinnerView spinnerView;
		public string ImageName { get; set; }
		public DateTime? CapturedDate { get; set; }
		public SingleImagePage(string imageName, DateTime? capturedDate)
		{
			ImageName = imageName;
			CapturedDate = capturedDate;

			Content = CreateSinglePhotoViewer();
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			await LoadSingleImage(ImageName, CapturedDate);
		}

		async Task LoadSingleImage (string imageName, DateTime? capturedDate) 
		{
			IFileHelper _fileHelper = DependencyService.Get<IFileHelper>();
			var tempImageName = imageName;
			// A stored file counts only if the name is non-empty, the file exists and its size is
			// above zero; an empty file is downloaded again.
			if (!String.IsNullOrEmpty(tempImageName) && _fileHelper.PictureExists(tempImageName) && _fileHelper.FileSize(tempImageName) > 0)
			{
				ShowImage(tempImageName);
				spinnerView.IsVisible = false;
			}
			else
			{
				await DownloadAndSaveFile(imageName, capturedDate);
				// Runs even after a failed download, once the error alert is closed.
				ShowImage(imageName);
			}
		}
		async Task DownloadAndSaveFile(string imageName, DateTime? capturedDate)
		{
			try
			{
				// A null capturedDate throws on Value, and the catch below handles it.
				var imgBase64 = await WalletService.GetReceiptImage(imageName, capturedDate.Value.LocalToUtcDate());
				// Surrounding quote characters are stripped from the reply before base64 decoding.
				var trimImgUrl = imgBase64.TrimStart('\"').TrimEnd('\"');
				var imgBytes = Convert.FromBase64String(trimImgUrl);
				var imgStream = new System.IO.MemoryStream(imgBytes);

				IFileHelper _fileHelper = DependencyService.Get<IFileHelper>();
				_fileHelper.SaveBinaryPicture(imageName, imgStream);
				spinnerView.IsVisible = false;
			}
			catch (Exception e)
			{
				App.Instance.ExceptionReportModel.StackTrace= e.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage= e.Message;
				App.Instance.SendExceptionReport();
				spinnerView.IsVisible = false;
				await DisplayAlert("Error!", "Download failed!", "Ok");
			} 
		}
		void ShowImage(string imageName)
		{
			_photoView.ImageName = imageName;
		}
			
		View CreateSinglePhotoViewer()
		{
			var contentLayout = new CustomStackLayout("HomeBackground", null);
			_photoView = new PhotoView()
			{
				BackgroundColor = contentLayout.BackgroundColor
			};
			_photoView.Tap += OnPhotoTab;

			AbsoluteLayout containerLayout = new AbsoluteLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			closeButton = new Image { Source = ThemeHelper.ImageResourceForImageName("close_icon.png") };
			spinnerView = new SpinnerView() { IsBusy = true };
			closeButton.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(HandleAction) });
			// The photo fills the page by proportion; the close button sits at a fixed 10,20 with
			// size 40x40; the spinner is centered and covers everything until hidden.
			containerLayout.Children.Add(_photoView, new Rectangle(0, 0, 1.0, 1.0), AbsoluteLayoutFlags.SizeProportional);
			containerLayout.Children.Add(closeButton, new Rectangle(10, 20, 40, 40), AbsoluteLayoutFlags.None);
			containerLayout.Children.Add(spinnerView, new Rectangle(0.5, 0.5, 1.0, 1.0), AbsoluteLayoutFlags.All);

			return containerLayout;
		}
		public void OnPhotoTab(object sender, EventArgs args)
		{
		}
			
		/// <summary>
		/// Closes the page by popping it from the modal stack.
		/// </summary>
		void HandleAction()
		{
			Navigation.PopModalAsync(true);
		}
	}
}
