/*
 * A list cell for one point-expiry entry with two labels. Each label shows either the expiry date
 * or the point balance, as chosen by a comma-separated layout string, and the labels sit side by
 * side or stacked. The constructor stores the formats with defaults and reads the two alternating
 * background colours from styled layouts. It then places the labels and a bottom line in an
 * absolute layout. OnBindingContextChanged fills the labels from the bound PointExpiry and
 * alternates the background by its Index.
 */
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class PointExpiryCell : Xamarin.Forms.ViewCell
    {
        string pointFormat = "{0} points";

        Color focusBg = Color.White;

        Color unfocusBg = Color.White;

        CustomLabel label_1;
        CustomLabel label_2;

        string pointExpiryDateDataFormat;
        string pointExpiryDateFormat;

        string pageId;

        string[] ListPointExpiryItemFormat;

        bool IsMultipleLine;

        CustomAbsoluteLayout mainLayout;
        CustomBoxView lineView;

        public PointExpiryCell(string PointExpiryItemFormat, string PointFormat, string PointExpiryDateDataFormat, string PointExpiryDateFormat, bool _IsMultipleLine, double marginValue, string _pageId)
        {
            // The split is not trimmed, so "{date}, {point}" yields " {point}", which matches
            // neither key and leaves the second label hidden. "{point},{date}" puts the balance in
            // label_1 and the date in label_2.
            ListPointExpiryItemFormat = PointExpiryItemFormat.Split(',');

            IsMultipleLine = _IsMultipleLine;

            // Unlike the two date formats, PointFormat gets no default; a null value makes the
            // Replace call in SetValue throw.
            pointFormat = PointFormat;

            this.pointExpiryDateDataFormat = PointExpiryDateDataFormat;

            // Tests the field that was just assigned; a null or empty argument falls back to
            // "{date}", which shows the formatted date alone.
            if (string.IsNullOrEmpty(pointExpiryDateDataFormat))
            {
                this.pointExpiryDateDataFormat = "{date}";
            }

            this.pointExpiryDateFormat = PointExpiryDateFormat;

            if (string.IsNullOrEmpty(pointExpiryDateFormat))
            {
                this.pointExpiryDateFormat = "dd/MM/yyyy";
            }

            pageId = _pageId;

            mainLayout = new CustomAbsoluteLayout("TransactionItemCell", _pageId)
            {
                Padding = new Thickness(marginValue, 0, 0, 0)
            };

            focusBg = new CustomAbsoluteLayout("Focus", _pageId).BackgroundColor;

            unfocusBg = new CustomAbsoluteLayout("UnFocus", _pageId).BackgroundColor;

            // Multiple-line mode stacks the labels vertically with 5 spacing; otherwise they sit
            // in a row with 15 spacing.
            StackLayout pointDateSL = new StackLayout
            {
                Spacing = IsMultipleLine ? 5 : 15,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Orientation = IsMultipleLine ? StackOrientation.Vertical : StackOrientation.Horizontal,
            };

            label_1 = new CustomLabel("PointCell_Label_1", _pageId, null)
            {
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1),
                HorizontalOptions = LayoutOptions.Fill,
                Text = "",
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Center
            };

            label_2 = new CustomLabel("PointCell_Label_2", _pageId, null)
            {
                Text = "",
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Center
            };

            pointDateSL.Children.Add(label_1);
            pointDateSL.Children.Add(label_2);

            lineView = new CustomBoxView(null, null)
            {
                HeightRequest = 1
            };

            mainLayout.Children.Add(pointDateSL, new Rectangle(.5, .5, 1, 1), AbsoluteLayoutFlags.All);
            // Width and position are proportional and the height stays absolute, so y = 1 pins a
            // 1-high full-width line to the bottom edge.
            mainLayout.Children.Add(lineView, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.PositionProportional);

            View = mainLayout;
        }

        /// <summary>
        /// Keys must match "{date}" or "{point}" exactly; any other key leaves the label untouched,
        /// so it stays hidden if it was never set.
        /// </summary>
        private void SetValue(Label lb, string key, PointExpiry itemValue)
        {
            if (key.Equals("{date}"))
            {
                // With no Expiry the date string is null, and Replace with a null replacement
                // deletes the placeholder instead of inserting text.
                var expiryString = itemValue.Expiry?.ToString(pointExpiryDateFormat);
                lb.Text = pointExpiryDateDataFormat.Replace("{date}", expiryString);
                lb.IsVisible = true;
            }
            else if (key.Equals("{point}"))
            {
                // A null conversion becomes "", so a format of "{point} pts" shows just " pts"; if
                // the conversion returns "1,200", the label reads "1,200 pts".
                var pointConvert = CommonUtils.ConvertNumber(itemValue.Balance);
                lb.Text = pointFormat.Replace("{point}", pointConvert ?? "");
                lb.IsVisible = true;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            PointExpiry itemValue = BindingContext as PointExpiry;

            if (itemValue != null)
            {
                // The first key fills label_1 and every later key writes label_2, so with three
                // keys the last one wins.
                for (int x = 0; x < ListPointExpiryItemFormat.Length; x++)
                {
                    if (x == 0)
                    {
                        SetValue(label_1, ListPointExpiryItemFormat[x], itemValue);
                    }
                    else
                    {
                        SetValue(label_2, ListPointExpiryItemFormat[x], itemValue);
                    }
                }

                {
                    // Even indexes get the focus colour and odd ones the unfocus colour; a
                    // negative odd Index gives -1 here and also takes unfocus. The line always
                    // matches the background.
                    if (itemValue.Index % 2 == 0)
                    {
                        mainLayout.BackgroundColor = focusBg;
                        lineView.Color = focusBg;
                    }
                    else
                    {
                        mainLayout.BackgroundColor = unfocusBg;
                        lineView.Color = unfocusBg;
                    }
                }
            }
        }

    }

}
