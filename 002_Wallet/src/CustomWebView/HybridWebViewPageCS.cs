/*
 * Builds a page that fills itself with a web view able to call back into the app. Its registered
 * callback opens the login-with-account page whenever InvokeAction receives non-null data.
 */
using System;
using Xamarin.Forms;
using Wallet.Views.Custom;

namespace Wallet.CustomWebView
{
	public class HybridWebViewPageCS : ContentPage
	{
		public HybridWebViewPageCS(string url)
		{
            var hybridWebView = new MyHybridWebView { Source = url };
			// The callback ignores the data passed to it; any non-null string triggers the login
			// page.
			hybridWebView.RegisterAction(data => {
                App.Instance.ShowLoginWithAccountPage(true);
			});
			BackgroundColor = Color.Transparent;
            NavigationPage.SetHasNavigationBar(this, true);
			Padding = new Thickness(0, 0, 0, 0);
			Content = hybridWebView;
		}
	}

    public class MyHybridWebView : WebView
    {
        Action<string> action;

        public MyHybridWebView()
        {
        }

		/// <summary>
		/// Cookies are cleared only when the RetainEmbeddedPageSession label is not visible.
		/// </summary>
		public void ClearAllCookies()//This is used to remove the cookies
        {
			CustomLabel label = new CustomLabel("RetainEmbeddedPageSession", "CommonPage");
			if (!label.IsVisible)
			{
				Helpers.Hardware.ClearAllCookies();
			}
		}

        public void RegisterAction(Action<string> callback)
        {

            action = callback;
        }

        public void Cleanup()
        {
            action = null;
        }

        /// <summary>
        /// Both a null payload and a missing callback are ignored. After Cleanup, calls to
        /// InvokeAction do nothing until RegisterAction is called again.
        /// </summary>
        public void InvokeAction(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
