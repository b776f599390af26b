/*
 * Builds a list cell showing a location's name, address and position stacked at the left, on a
 * white background with a light-gray separator line along the bottom. Text comes from bindings
 * against the cell's binding context. A checkmark image's visibility follows an IsSelected value,
 * both through a binding and set directly whenever the binding context changes.
 */
using System.Reflection;
using Xamarin.Forms;
using Wallet.Models.Network.Responses;

namespace Wallet.Scenes.GeoFencingPage
{
    public class GeoFencingViewCell : ViewCell
    {
        /// <summary>
        /// Shared by every cell as a static value of 120.
        /// </summary>
        public static int RowHeight = 120;
        Image checkMark { get; set; }

        public GeoFencingViewCell()
        {
            var absoluteLayout = new AbsoluteLayout { BackgroundColor = Color.White };
            var header = new Label { FontSize = 24, FontAttributes = FontAttributes.Bold };
            // nameof yields only the bare name "Name", so the binding resolves against any binding
            // context with a property of that name, not only GeoFencingLocationResponse.
            header.SetBinding(Label.TextProperty, nameof(GeoFencingLocationResponse.Name));

            var address = new Label { FontSize = 18 };
            address.SetBinding(Label.TextProperty, nameof(GeoFencingLocationResponse.Address));

            var position = new Label { FontSize = 18 };
            position.SetBinding(Label.TextProperty, nameof(GeoFencingLocationResponse.Position));
            
            var stackLayout = new StackLayout
            {
                Children = { header, address, position },
                Margin = new Thickness(5,0,0,0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var assembly = typeof(GeoFencingViewCell).GetTypeInfo().Assembly;
            var image = ImageSource.FromResource(Models.Theme.DefaultImagesPath() + "icon_checkmark.png");
            checkMark = new Image { Source = image, Margin = new Thickness(0,0,10,0) };
            checkMark.SetBinding(Label.IsVisibleProperty, nameof(GeoFencingModel.IsSelected));

            var boxView = new BoxView { Color = Color.LightGray };

            // X is an absolute 10-unit inset, Y 0.5 is proportional and centers the stack
            // vertically, and width and height 1 are proportional, so the stack fills the cell.
            absoluteLayout.Children.Add(stackLayout, new Rectangle(10,0.5,1,1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.SizeProportional);
            // X 0 and proportional Y 1 pin the box to the bottom edge, with full proportional
            // width and an absolute height of 1, giving a one-unit separator line.
            absoluteLayout.Children.Add(boxView, new Rectangle(0,1,1,1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            View = absoluteLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null && BindingContext is GeoFencingModel)
            {
                var model = BindingContext as GeoFencingModel;
                // Sets the visibility from the current IsSelected value as soon as the context
                // arrives, as well as through the binding.
                checkMark.IsVisible = model.IsSelected;
            }
            
        }
    }
}
