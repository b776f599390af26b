// Stand-in for Refractored.XamForms.PullToRefresh: a content view holding the refresh state; no finger pulls here, so nothing starts a refresh by itself.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        public ICommand RefreshCommand { get; set; }

        public bool IsRefreshing { get; set; }

        public bool IsPullToRefreshEnabled { get; set; }

        public Color RefreshColor { get; set; }
    }
}
