/*
 * Shows store locations as pins on a map, using either one location from a "lat,lng" string or a
 * list of store items. Each constructor binds a new MapViewModel and then calls an UpdateMap
 * overload. That overload parses positions, adds pins to storeMap and centres the map on one of
 * them. The page is an AbsoluteLayout holding a full-size map, with a fixed-height title bar laid
 * over its top edge. Every map call goes through a null-conditional, so whenever storeMap is null
 * (for instance without location permission), no pins are added and nothing fails.
 */
using System;
using System.Globalization;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Plugin.SimpleLogger;
using System.Collections.Generic;

namespace Wallet.Views
{
    public class MapPage : HeaderBasePage<IMapView, MapViewModel>, IMapView
    {
        protected override string pageId
        {
            get
            {
                return "MapPage";
            }
        }

        /// <summary>
        /// Kept from the single-location constructor; only BuildBrandNameLabel reads it.
        /// </summary>
        private string BrandName;
        private AbsoluteLayout mainInfoContainer;
        private CustomMap storeMap;
        /// <summary>
        /// Radius in kilometres around the centre point for every region the map is moved to.
        /// </summary>
        private const double mapZoomKM = 4;
        /// <summary>
        /// Height in layout units of the title bar, and also the y offset of the brand-name bar
        /// below it.
        /// </summary>
        private const int topBarHeight = 30;
        private CustomLabel BrandNameLabel;

        /// <summary>
        /// positionString must be non-null, because UpdateMap splits it before its try block and a
        /// null would escape the constructor.
        /// </summary>
        public MapPage(string address, string positionString, string brandName)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            viewModel = new MapViewModel();
            viewModel.BindView(GetMvvmView());

            BrandName = brandName;
            UpdateMap(positionString, address, brandName);
        }

        /// <summary>
        /// Pins every item whose position parses; the first item decides where the map is centred.
        /// </summary>
        public MapPage(IList<StoreItemModel> listItems)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            viewModel = new MapViewModel();
            viewModel.BindView(GetMvvmView());

            UpdateMap(listItems);
		}

        protected override bool ShouldShowMenuButton()
        {
            return false;
        }

        protected override bool ShouldShowTopRightButton()
        {
            return false;
        }

        public override IMapView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// base.BuildContentContainer must run first because BuildDetailContent adds into
        /// contentContainer.
        /// </summary>
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();

            BuildDetailContent();
        }

        /// <summary>
        /// The map is added before the title, so the title comes later among the AbsoluteLayout's
        /// children and is drawn over the map's top edge.
        /// </summary>
        private void BuildDetailContent()
        {
            mainInfoContainer = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            contentContainer.Children.Add(mainInfoContainer);

            BuildMapLayout();

            BuildTopTitle();
        }

        private void BuildMapLayout()
        {
            // Fixed starting centre used until UpdateMap moves the region to an actual pin.
            var defaultPos = new Position(1.328299, 103.873091);
            // Without location permission no map is created, storeMap stays null and the page
            // shows only the title bar.
            if (App.Instance.PermissionLocation)
            {
                storeMap = new CustomMap
                {
                    IsShowingUser = true,
                    HeightRequest = 100,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                storeMap.MoveToRegion(MapSpan.FromCenterAndRadius(defaultPos, Distance.FromKilometers(mapZoomKM)));
                // Rectangle(0,0,1,1) with AbsoluteLayoutFlags.All makes x, y, width and height all
                // proportional, so the map fills the whole container.
                mainInfoContainer.Children.Add(storeMap, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }
        }

        private void UpdateMap(IList<StoreItemModel> listItems)
        {
            try
            {
                for (var i = 0; i < listItems.Count; i++)
                {
                    var item = listItems[i];
                    // Position text is expected as "latitude,longitude"; entries with fewer than
                    // two comma parts are skipped, and any parts past the second are ignored.
                    var strArray = item.Position.Text.Split(',');
                    if (strArray.Length >= 2)
                    {
                        // Invariant culture parses "1.3" the same whatever the device's decimal
                        // separator; for example " 1.30, 103.87" trims to 1.30 and 103.87. A part
                        // that does not parse throws and ends the loop, so later items get no pin
                        // while earlier pins stay.
                        var pos = new Position(float.Parse(strArray[0].Trim(), System.Globalization.CultureInfo.InvariantCulture),
                        float.Parse(strArray[1].Trim(), System.Globalization.CultureInfo.InvariantCulture));
                        var pin = new Pin
                        {
                            Type = PinType.Place,
                            Position = pos,
                            Label = item.StoreName.Text,
                            Address = item.Address.Text
                        };
                        storeMap?.Pins.Add(pin);

                        // Only index 0 centres the map and opens its info window; if the first
                        // item's text has no comma, no item centres it.
                        if (i == 0)
                        {
                            storeMap?.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromKilometers(mapZoomKM)));
                            storeMap?.ShowInfoWindow(pin);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Parse errors are sent as an exception report and logged rather than rethrown, so
                // the page still opens.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                CrossSimpleLogger.Current.Error("Cannot parse map position in map page", ex);
            }
        }

        private void UpdateMap(string positionString, string address, string label)
        {
            // Only the first two parts are read; fewer than two raise IndexOutOfRangeException
            // inside the try and take the report path.
            string[] arrayString = positionString.Split(',');
            try
            {
                var pos = new Position(float.Parse(arrayString[0].Trim(), System.Globalization.CultureInfo.InvariantCulture),
                                     float.Parse(arrayString[1].Trim(), System.Globalization.CultureInfo.InvariantCulture));

                var locationPin = new Pin
                {
                    Type = PinType.Place,
                    Position = pos,
                    Label = label,
                    Address = address
                };
                storeMap?.Pins.Add(locationPin);
                storeMap?.MoveToRegion(MapSpan.FromCenterAndRadius(pos, Distance.FromKilometers(mapZoomKM)));
                storeMap?.ShowInfoWindow(locationPin);
            }
            catch (System.Exception ex)
            {
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();

                CrossSimpleLogger.Current.Error("Cannot parse map position in map page", ex);
            }
        }

        private void BuildTopTitle()
        {
            CustomAbsoluteLayout layout;
            layout = CreateTitleLayout(out var _, "TitleLayout", "TitleLabel");
            // XProportional and WidthProportional make x=0 and width=1 span the full width, while
            // y=0 and height=topBarHeight stay absolute, giving a 30-unit bar at the top.
            mainInfoContainer.Children.Add(layout, new Rectangle(0, 0, 1, topBarHeight),
                                            AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        private void BuildBrandNameLabel()
        {
            var layout = CreateTitleLayout(out BrandNameLabel, 
                "BrandNameLayout", "BrandNameLabel", BrandName);
            // Same width rules as the title, but y=topBarHeight places this bar directly under the
            // 30-unit title bar.
            mainInfoContainer.Children.Add(layout, new Rectangle(0, topBarHeight, 1, topBarHeight),
                                            AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
        }

        /// <summary>
        /// Builds a layout holding one centred label that fills it; both receive their control id
        /// plus pageId, and the label is also returned through the out parameter.
        /// </summary>
        private CustomAbsoluteLayout CreateTitleLayout(out CustomLabel label, 
            string layoutId, string labelId, string text = null)
        {
            var layout = new CustomAbsoluteLayout(layoutId, pageId);

            label = new CustomLabel(labelId, pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            // Null or empty text leaves the label's text as the CustomLabel constructor set it.
            if (!string.IsNullOrEmpty(text))
            {
                label.Text = text;
            }

            layout.Children.Add(label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            return layout;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reopens the info window of the last pin on each appearance; for a list of items,
            // that is the last parsed item, not the first one the map was centred on.
            storeMap?.ShowInfoWindow(storeMap.Pins.LastOrDefault());
        }
    }
}
