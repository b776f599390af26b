/*
 * A content view with bindable corner radius and background color, defaulting to 3 and white, that
 * takes its size from its content.
 */
using Xamarin.Forms;
using Wallet.Helpers;

namespace Wallet.Views.Custom
{
    public class CustomCardView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create<CustomCardView, float>(p => p.CornerRadius, 3f, BindingMode.OneWay);
        /// <summary>
        /// Registers its own background color property, separate from the one VisualElement
        /// declares, with a white default.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create<CustomCardView, Color>(p => p.BackgroundColor, Color.White, BindingMode.OneWay);

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            // With no content the card asks for a fixed 100 by 100; otherwise it requests exactly
            // what its content requests under the same constraints.
            if (Content == null)
            {
                return new SizeRequest(new Size(100, 100));
            }
            else
            {
                return Content.GetSizeRequest(widthConstraint, heightConstraint);
            }
        }
    }
}
