/*
 * Defines the row cell for the language list and the plain data class it binds to. Each cell shows
 * the language's LocalDisplayName on the left and a checkmark on the right whose visibility
 * follows IsSelected, with a thin light gray line at the bottom of the row. LanguageModel raises
 * no property-change events, so the checkmark only reflects IsSelected as of the moment the cell
 * receives its binding context.
 */
using Wallet.Models;
using Xamarin.Forms;

namespace Wallet.Scenes.LanguageChooser
{
    public class LanguageViewCell : ViewCell
    {
        /// <summary>
        /// Read by LanguagePage as the ListView row height; the 50-high text block and the bottom
        /// line are placed within it.
        /// </summary>
        public static int RowHeight = 65;

        Image checkMark { get; set; }

        public LanguageViewCell()
        {
            AbsoluteLayout absoluteLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.White
            };

            var label1 = new Label
            {
                FontSize = 22,
                TextColor = Color.Black,
            };

            label1.SetBinding(Label.TextProperty, "LocalDisplayName");

            var label2 = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
            };

            label2.SetBinding(Label.TextProperty, "DisplayName");

            var stackLayout = new StackLayout
            {
                Children = { label1 },
                Margin = new Thickness(30, 0),
                VerticalOptions = LayoutOptions.Center
            };


            ImageSource imageSource = ImageSource.FromResource(Theme.DefaultImagesPath() + "icon_checkmark.png");

            checkMark = new Image()
            {
                Source = imageSource,
                Margin = new Thickness(0, 0, 10, 0)
            };

            // The binding reads IsSelected when the context is set; later changes to the flag do
            // not reach it because the model sends no notifications.
            checkMark.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");

            var boxView = new BoxView()
            {
                Color = Color.LightGray,
            };

            // Text block spans the full width (width 1 proportional), is 50 high and is centered
            // vertically at y 0.5; the checkmark is 30 by 30 at the right edge (x 1) and also
            // centered; the gray box is full width and 1 high at the bottom (y 1).
            absoluteLayout.Children.Add(stackLayout, new Rectangle(0, 0.5, 1, 50), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            absoluteLayout.Children.Add(checkMark, new Rectangle(1, 0.5, 30, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
            absoluteLayout.Children.Add(boxView, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);
            View = absoluteLayout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Sets the checkmark directly from IsSelected when the context is a LanguageModel; a
            // null or other context leaves it unchanged.
            if (BindingContext != null && BindingContext as LanguageModel != null)
            {
                checkMark.IsVisible = (BindingContext as LanguageModel).IsSelected;
            }
        }
    }

    public class LanguageModel
    {
        public bool IsSelected { get; set; }

        public string DisplayName { get; set; }

        public string LocalDisplayName { get; set; }

        public string CodeName { get; set; }

        /// <summary>
        /// codeName defaults to null; LanguagePage's Done handler turns a null code into "en-US".
        /// </summary>
        public LanguageModel(string displayName, string localDisplayName, string codeName = null, bool isSelected = false)
        {
            DisplayName = displayName;
            LocalDisplayName = localDisplayName;
            CodeName = codeName;
            IsSelected = isSelected;
        }
    }
}
