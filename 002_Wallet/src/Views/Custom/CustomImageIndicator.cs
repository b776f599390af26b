/*
 * Builds a centered 50 by 50 grey spinner bound to the given object, whose IsLoading property
 * drives both spinning and visibility, so it appears only while loading.
 */
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomImageIndicator : ActivityIndicator
    {
        public CustomImageIndicator(object objBindingImage)
        {
            HeightRequest = 50;
            WidthRequest = 50;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;
            Color = Color.FromHex("#a8a8a8");

            BindingContext = objBindingImage;

            this.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsLoading"));
            this.SetBinding(ActivityIndicator.IsVisibleProperty, new Binding("IsLoading"));
        }
    }
}
