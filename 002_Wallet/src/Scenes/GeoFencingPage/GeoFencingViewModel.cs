/*
 * Defines a display model for a geofencing entry, and a view model that copies the geofencing
 * locations from the app configuration into an observable list for binding. If the configuration
 * or its location list is null, the list starts empty.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Wallet.Views.Custom;
using FFImageLoading.Forms;
using Wallet.Scenes.MyAccount;
using Wallet.Helpers;
using Wallet.ViewModels;
using Refractored.XamForms.PullToRefresh;
using System.Collections.ObjectModel;
using Wallet.Models.Network.Responses;

namespace Wallet.Scenes.GeoFencingPage
{
    public class GeoFencingModel
    {
        public bool IsSelected { get; set; }
        public string DisplayName { get; set; }
        public string LocalDisplayName { get; set; }
        public string CodeName { get; set; }
        /// <summary>
        /// codeName defaults to null and isSelected to false, so callers can pass only the two
        /// display names.
        /// </summary>
        public GeoFencingModel(String displayName, String localDisplayName, string codeName = null, bool isSelected = false)
        {
            this.DisplayName = displayName;
            this.LocalDisplayName = localDisplayName;
            this.CodeName = codeName;
            this.IsSelected = isSelected;
        }
    }
    public class GeoFencingViewModel : HeaderBasePageViewModel<IGeoFencingView>
    {
        public GeoFencingViewModel()
        {
            // The collection is created before it is filled, so the property is not null after
            // construction even when the configuration has no locations.
            ListGeoFencings = new ObservableCollection<GeoFencingLocationResponse>();
            
            foreach (var item in App.Instance.appConfig?.ListGeoFencingLocations ?? Enumerable.Empty<GeoFencingLocationResponse>())
            {
                this.ListGeoFencings.Add(item);
            }
            string themeName = App.Instance.CurrentTheme;

            string packageName = Hardware.GetPackageName();
        }
        public int prevIndex;

        public ObservableCollection<GeoFencingLocationResponse> ListGeoFencings { get; set; }
    }
}
