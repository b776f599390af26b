/*
 * Shows a voucher as a bold title bound to VoucherName above an image bound to Image, with a
 * placeholder shown while loading or on error. After each successful load, the image height is set
 * to keep the source's aspect ratio at the current width.
 */
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class ViewCellTest : ViewCell
	{
		FFImageLoading.Forms.CachedImage img;
		/// <summary>
		/// Initialized before the constructor body runs, so the title label is looked up under this
		/// page id.
		/// </summary>
		protected string pageId = "HomePage";
		public ViewCellTest()
		{
			var boundLabel = new CustomLabel("VoucherCell_Title", pageId)
			{ 
				FontAttributes = FontAttributes.Bold
			};
			boundLabel.SetBinding(Label.TextProperty, "VoucherName");

			var theStackLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical
			};
			theStackLayout.Children.Add(boundLabel);

			img = new FFImageLoading.Forms.CachedImage()
			{
				Aspect = Aspect.Fill,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				ErrorPlaceholder = Helpers.ThemeHelper.ImageResourceForImageName("placeholder.png"),
				LoadingPlaceholder = Helpers.ThemeHelper.ImageResourceForImageName("placeholder.png"),
				Source = Helpers.ThemeHelper.ImageResourceForImageName("placeholder.png")
			};
			img.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Image");

			img.Success += (imageInformation, loadingResult) =>
			{

				var imageInfo = loadingResult.ImageInformation;
				// The width is truncated to an int first; a view 300 wide showing a 600x400 image
				// gets a height of 300 * 400 / 600 = 200.
				var newHeight = (int)img.Width * imageInfo.OriginalHeight / imageInfo.OriginalWidth;
				img.HeightRequest = newHeight;
			};

			theStackLayout.Children.Add(img);

			View = theStackLayout;

		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var vm = (Models.VoucherDataModelPOCO)BindingContext;
		}
	}
}
