/*
 * Draws one row of the theme list: the theme's LocalDisplayName on the left, a checkmark on the
 * right whose visibility follows IsSelected, and a light-gray line along the bottom, all placed in
 * an AbsoluteLayout.
 */
using Xamarin.Forms;
using Wallet.Utils;
using Wallet.Models;

namespace Wallet.Scenes.ChangeTheme
{
	public class ThemeViewCell : ViewCell
	{
		Image checkMark { get; set; }

		public ThemeViewCell()
		{
			var absoluteLayOut = new AbsoluteLayout
			{
				BackgroundColor = Color.White
			};

			var textLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 24
			};
			textLabel.SetBinding(Label.TextProperty, "LocalDisplayName");

			// Setting Margin
			var stack = new StackLayout
			{
				Children = { textLabel },
				Margin = new Thickness(10, 0, 0, 0)
			};

			var checkMarkSource = ImageSource.FromResource(Theme.DefaultImagesPath() + "icon_checkmark.png");
			checkMark = new Image
			{
				Source = checkMarkSource,
				Margin = new Thickness(0, 0, 10, 0)
			};
			checkMark.SetBinding(Image.IsVisibleProperty, "IsSelected");

			var border = new BoxView
			{
				Color = Color.LightGray
			};

			// Text sits at a fixed x of 20, is centred vertically by the proportional y of 0.5 and
			// takes the full proportional width and height.
			absoluteLayOut.Children.Add(textLabel, new Rectangle(20.0, 0.5, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
			// Checkmark is a fixed 30 by 30 box anchored at the right edge (proportional x 1.0)
			// and centred vertically.
			absoluteLayOut.Children.Add(checkMark, new Rectangle(1.0, 0.5, 30, 30), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
			// Border spans the full width at the bottom (proportional y 1.0) with an absolute
			// height of 1.
			absoluteLayOut.Children.Add(border, new Rectangle(0.0, 1.0, 1, 1), AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

			View = absoluteLayOut;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Sets checkmark visibility directly from IsSelected as well as through the binding; a
			// context of any other type is ignored.
			if (BindingContext != null && BindingContext is ThemeChooseModel)
			{
				var item = (BindingContext as ThemeChooseModel);
				this.checkMark.IsVisible = item.IsSelected;
			}
		}

		public static int RowHeight = 60;
	}
}
