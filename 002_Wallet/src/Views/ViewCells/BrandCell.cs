/*
 * Shows a brand logo as a list cell: a full-size cached image with a CustomImageIndicator laid
 * over the same area. Each time the binding context changes, the image source is set from the
 * bound BrandInfo's logo URL.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models;
using Plugin.CrossPlatformTintedImage.Abstractions;
using FFImageLoading.Forms;

namespace Wallet.Views.ViewCells
{
	public class BrandCell : ViewCell
    {
		/// <summary>
		/// A bindable string property with a null default, one-way binding and no change handler.
		/// </summary>
		public static readonly BindableProperty ImageUrlProperty =
		BindableProperty.Create
		(
			propertyName: "ImageUrl", 
			returnType: typeof(string), 
			declaringType: typeof(MenuCell),
    		defaultValue: null, 
			defaultBindingMode: BindingMode.OneWay,
			propertyChanged: null
		);

		public string ImageUrl{
	    	get{ return (string)GetValue(ImageUrlProperty); }
	    	set{ SetValue(ImageUrlProperty, value); }
		}

		/// <summary>
		/// Created once in BuildUI and kept when the cell is reused; only its Source changes for
		/// each item.
		/// </summary>
		CachedImage imgBrandName;

        public BrandCell()
        {
            BuildUI();
        }

        void BuildUI()
        {
			var absoluteLayout = new CustomAbsoluteLayout("BrandCell_Layout", "BrandsPage"){HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

			imgBrandName = new CachedImage()
			{
				Aspect = Aspect.AspectFill,
				Opacity = 0.95
			};

			// Both children use the proportional rectangle (0,0,1,1) with AbsoluteLayoutFlags.All,
			// so each fills the layout. The indicator is added second, so it is drawn above the
			// image.
			absoluteLayout.Children.Add(imgBrandName, new Rectangle(0d, 0d, 1d, 1d), AbsoluteLayoutFlags.All);
			absoluteLayout.Children.Add(new CustomImageIndicator(imgBrandName), new Rectangle(0d, 0d, 1d, 1d), AbsoluteLayoutFlags.All);

            View = absoluteLayout;
        }

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// A context that is not a BrandInfo, including null, leaves the previous image
			// showing.
			var brandItem = BindingContext as BrandInfo;
			if (brandItem == null)
			{
				return;
			}

			try
			{
				// A null or empty URL also keeps the previous Source.
				if (!string.IsNullOrEmpty(brandItem.LogoImageUrl))
				{
					imgBrandName.Source = brandItem.LogoImageUrl;
				}
			}
			catch (Exception ex)
			{
				// A failure while setting the source is reported through the app-wide exception
				// report model and is not rethrown.
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
		}
    }
}
