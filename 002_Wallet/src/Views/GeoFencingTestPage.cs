/*
 * Debug screen that takes a typed latitude and longitude, then shows the distance from that point
 * to each geofencing location in the app config and which locations the app counts the point as
 * inside. On build, the entries are seeded from App.Instance.CurrentLocation and both reports are
 * computed once. The button reruns both reports with whatever text the entries then hold. Both
 * reports parse the entries through ConvertStrToDouble, so unreadable text becomes 0. A list below
 * binds the view model's ListGeoFencings, and App.Instance.IsGeoFencingDebug is true while the
 * page is visible.
 */
using Wallet.Helpers;
using Wallet.Scenes.GeoFencingPage;
using System;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class GeoFencingTestPage : HeaderBasePage<IGeoFencingView, GeoFencingViewModel>, IGeoFencingView
    {
        private ListView listView;

        /// <summary>
        /// Both entries are read again on every recalculation; entryLangtitude holds the latitude
        /// text and entryLongtitude the longitude text.
        /// </summary>
        private Entry entryLongtitude;
        private Entry entryLangtitude;

        /// <summary>
        /// Result labels; each shows "Empty" when its source list has no items, otherwise one line
        /// per location.
        /// </summary>
        private Label lbPositions;
        private Label lbDistances;

        /// <summary>
        /// Used as the page id for theming the container, the title label and the button.
        /// </summary>
        protected override string pageId => "MenuLanguagePage";

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The debug flag is on only while this page is on screen, and OnDisappearing clears it
            // again.
            App.Instance.IsGeoFencingDebug = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.Instance.IsGeoFencingDebug = false;
        }

        public override IGeoFencingView GetMvvmView() => this;

        protected override void BuildContentContainer()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            contentContainer.ApplyTheme();

            BuildTopTitle();

            // The entries and result labels must exist before the two calculations below read and
            // write them, so this order matters.
            BuildEntryLayout();
            BuildListView();

            // The first run uses the entry text seeded from the current location.
            CalculateWithMyLocation();
            GetListGeoFencingWithIn();
        }

        void BuildTopTitle()
        {
            var titleLabel = LayoutHelper.CreateTopTitleLabel(pageId, "TopTitle");
            titleLabel.Text = "Geo Fencing Test";
            contentContainer.Children.Add(titleLabel);
        }

        void BuildEntryLayout()
        {
            var layout = new StackLayout()
            {
                Spacing = 0
            };
            contentContainer.Children.Add(layout);

            var label1 = new Label()
            {
                Text = "My Langtitude:",
                Margin = new Thickness(10, 10, 0, 0)
            };
            layout.Children.Add(label1);

            // ToString uses the current culture, which double.Parse also uses in
            // ConvertStrToDouble, so the seeded text parses back to the same value.
            entryLangtitude = new Entry()
            {
                Text = App.Instance.CurrentLocation.Latitude.ToString(),
                Margin = new Thickness(10, 0, 0, 0),
            };

            layout.Children.Add(entryLangtitude);

            var label2 = new Label()
            {
                Text = "My Longtitude:",
                Margin = new Thickness(10, 0, 0, 0)
            };
            layout.Children.Add(label2);

            entryLongtitude = new Entry()
            {
                Text = App.Instance.CurrentLocation.Longitude.ToString(),
                Margin = new Thickness(10, 0, 0, 0),
            };

            layout.Children.Add(entryLongtitude);

            // Reruns both reports from the current entry text.
            var btnCalculate = new Command(() =>
            {
                CalculateWithMyLocation();
                GetListGeoFencingWithIn();
            });

            var btSaveMySettings = new Custom.CustomButton("SaveButton",
                                                           pageId, null)
            {
                Margin = new Thickness(20, 20, 20, App.SafeAreaBottom + 30),
                BackgroundColor = headerBarLayout.BackgroundColor,
                TextColor = Color.White,
            };
            btSaveMySettings.Text = "Change Your Location";
            btSaveMySettings.Command = btnCalculate;

            layout.Children.Add(btSaveMySettings);

            var label3 = new Label()
            {
                Text = "Max Distance: " + App.Instance.appConfig.GeoFencingMaximumDistanceNearest + " km\n",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 16
            };
            layout.Children.Add(label3);

            lbDistances = new Label()
            {
                Text = "Empty",
                TextColor = Color.Red,
                Margin = new Thickness(10, 0, 0, 10),
            };

            layout.Children.Add(lbDistances);

            var label4 = new Label()
            {
                Text = "My location is within these locations:",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10, 0, 0, 0),
                FontSize = 20
            };
            layout.Children.Add(label4);

            lbPositions = new Label()
            {
                Text = "Empty",
                TextColor = Color.Red,
                Margin = new Thickness(10, 0, 0, 10),
            };

            layout.Children.Add(lbPositions);

            var label5 = new Label()
            {
                Text = "LIST GEO FENCING LOCATIONS FROM SERVER",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 15),
                FontSize = 22
            };
            layout.Children.Add(label5);
        }

        void BuildListView()
        {
            // RetainElement keeps one cell per item, and every row gets the fixed height from
            // GeoFencingViewCell.RowHeight.
            listView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            listView.RowHeight = GeoFencingViewCell.RowHeight;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.ItemTemplate = new DataTemplate(typeof(GeoFencingViewCell));
            // Binds the view model's collection directly; the two text reports above do not touch
            // it.
            listView.ItemsSource = viewModel.ListGeoFencings;
            contentContainer.Children.Add(listView);
        }

        void CalculateWithMyLocation()
        {
            // The value from the latitude entry goes first into Position and the longitude entry
            // second, matching GetListGeoFencingWithIn.
            var longtitude = ConvertStrToDouble(entryLangtitude.Text);
            var langtitude = ConvertStrToDouble(entryLongtitude.Text);
            var myLocation = new Plugin.Geolocator.Abstractions.Position(longtitude, langtitude);

            // With no configured locations the label shows "Empty" and the loop is skipped.
            if (App.Instance.appConfig.ListGeoFencingLocations.Count == 0)
            {
                lbDistances.Text = "Empty";
                return;
            }

            string stringPositions = "";
            foreach (var item in App.Instance.appConfig.ListGeoFencingLocations)
            {
                // Each line is the name followed by the distance; for example, a location named A
                // at 2.5 gives "- 'A': 2.5 km".
                var distance = item.CalculateDistance(myLocation);
                stringPositions += "- '" + item.Name + "': " + distance + " km\n";
            }

            lbDistances.Text = stringPositions;
        }

        void GetListGeoFencingWithIn()
        {
            var latitude = ConvertStrToDouble(entryLangtitude.Text);
            var longitude = ConvertStrToDouble(entryLongtitude.Text);
            var myLocation = new Plugin.Geolocator.Abstractions.Position(latitude, longitude);

            // The check runs first with this position, and myListGeoLocation is read only after it
            // to fill the label.
            App.Instance.CheckGeoFencingLocation(myLocation);

            if (App.Instance.myListGeoLocation.Count == 0)
            {
                lbPositions.Text = "Empty";
                return;
            }

            string stringPositions = "";
            foreach (var item in App.Instance.myListGeoLocation)
            {
                // Distances here are recomputed from the same typed position rather than taken
                // from the check.
                var distance = item.CalculateDistance(myLocation);
                stringPositions += "- '" + item.Name + "': " + distance + " km\n";
            }

            lbPositions.Text = stringPositions;
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            listView.SelectedItem = null;
        }

        void UpdateListView()
        {
            listView.ItemsSource = null;
            listView.ItemsSource = viewModel.ListGeoFencings;
        }

        public double ConvertStrToDouble(string value)
        {
            // Null or empty text yields 0, so a cleared entry is treated as coordinate 0.
            if (string.IsNullOrEmpty(value))
                return 0;

            double result = 0;

            try
            {
                // Parses with the current culture; text like "abc" throws, and the catch turns it
                // into 0, so the reports then use 0 for that axis.
                result = double.Parse(value);
            }
            catch (Exception)
            {
                result = 0;
            }

            return result;
        }
    }
}
