/*
 * List cell for a stock balance entry. It shows the location name and bracketed quantity on the
 * left, the distance with an arrow icon on the right, and a call icon with the phone number near
 * the top right. All three groups are overlaid on one absolute layout. OnBindingContextChanged
 * copies values from the bound StockBalanceDetail into the labels.
 */
using System.Linq;
using Wallet.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class StockBalanceDetailCell : ViewCell
    {
        CustomLabel locationName;
        CustomLabel status;
        CustomLabel phoneNumber;
        CustomLabel distance;
        string pageId;

        public StockBalanceDetailCell(string pageId)
        {
            this.pageId = pageId;
            var layout = new CustomAbsoluteLayout();
            layout.VerticalOptions = LayoutOptions.FillAndExpand;
            layout.HorizontalOptions = LayoutOptions.FillAndExpand;
            layout.Padding = new Thickness(2, 0);

            locationName = new CustomLabel("LocationNameLabel", pageId);
            locationName.VerticalOptions = LayoutOptions.Start;
            locationName.HorizontalOptions = LayoutOptions.Start;
            status = new CustomLabel("StatusLabel", pageId);
            status.VerticalOptions = LayoutOptions.End;
            status.HorizontalOptions = LayoutOptions.Start;

            // Covers the whole cell; CenterAndExpand keeps the name and status group vertically
            // centred.
            layout.Children.Add(new CustomStackLayout()
            {
                Children = { locationName, status },
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 2,
            }, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // The distance and phone labels get no ids and are styled directly with colour and
            // font size.
            distance = new CustomLabel();
            distance.TextColor = Color.Black;
            distance.FontSize = 13;
            distance.VerticalOptions = LayoutOptions.CenterAndExpand;
            distance.HorizontalOptions = LayoutOptions.End;
            distance.WidthRequest = 200;
            distance.HorizontalTextAlignment = TextAlignment.End;

            var distanceLayout = new CustomStackLayout();
            distanceLayout.VerticalOptions = LayoutOptions.Center;
            distanceLayout.HorizontalOptions = LayoutOptions.EndAndExpand;
            distanceLayout.WidthRequest = 100;
            distanceLayout.Orientation = StackOrientation.Horizontal;
            distanceLayout.Children.Add(distance);
            distanceLayout.Children.Add(new CustomImage("Stock_ArrowIcon", pageId)
            {
                HeightRequest = 14,
            });
            // Also given the full cell rectangle; EndAndExpand pushes the distance group to the
            // right edge.
            layout.Children.Add(distanceLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            phoneNumber = new CustomLabel();
            phoneNumber.TextColor = Color.Black;
            phoneNumber.FontSize = 11;

            var phoneNumLayout = new CustomStackLayout();
            phoneNumLayout.WidthRequest = 100;
            phoneNumLayout.HorizontalOptions = LayoutOptions.End;
            phoneNumLayout.VerticalOptions = LayoutOptions.Start;
            phoneNumLayout.Orientation = StackOrientation.Horizontal;
            phoneNumLayout.Children.Add(new CustomImage("Stock_CallIcon", pageId)
            {
                HeightRequest = 12,
            });
            phoneNumLayout.Children.Add(phoneNumber);

            // SizeProportional makes only the size proportional (the full cell), while the
            // position is absolute: x of -80 and y of 10 units.
            layout.Children.Add(phoneNumLayout, new Rectangle(-80, 10, 1, 1), AbsoluteLayoutFlags.SizeProportional);

            this.View = layout;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext != null)
            {
                // The cast requires the binding context to be a StockBalanceDetail; a null context
                // leaves the labels unchanged.
                var balance = (StockBalanceDetail)this.BindingContext;
                this.locationName.Text = balance.LocationName;
                // A quantity of "12" shows as "[ 12 ]"; a null or empty quantity shows nothing.
                status.Text = string.IsNullOrEmpty(balance.QtyOnHand) ? "" : string.Format("[ {0} ]", balance.QtyOnHand);
                phoneNumber.Text = balance.Phone;
                // N2 gives two decimals with the current culture's group separators, so 3.456
                // becomes "3.46 KM"; a missing distance shows as "0.00 KM".
                distance.Text = string.Format("{0:N2} KM", balance.Distance.HasValue ? balance.Distance.Value : 0);
            }
        }
    }
}
