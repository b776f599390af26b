/*
 * Shows a page in a WebView with DOM storage and JavaScript turned on. The page comes from the url
 * argument, and a string that is not an absolute URI is loaded from the app's assets instead.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;

namespace Wallet.Droid.Fragments {
    public class WebFragment : Android.Support.V4.App.Fragment {
        WebView _webview;
        string Url { get; set; }
        
        public const string UrlToLoad = "url";
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            // Arguments must hold the url entry before the fragment is created, as HelpActivity
            // sets it.
            Url = Arguments.GetString (UrlToLoad);
        }
        
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.WebFragment, container, false);
            _webview = view.FindViewById<WebView>(Resource.Id.webView);
            _webview.Settings.DomStorageEnabled = true;
            _webview.Settings.JavaScriptEnabled = true;
            _webview.SetWebViewClient(new NoBrowserClient());
            
            return view;
        }
        
        public override void OnResume ()
        {
            base.OnResume ();

            if(Url != null)
            {
                // Loading here rather than in OnCreateView reloads the page on every resume.
                _webview.LoadUrl(ValidateUrl());
            }
        }
        
        private string ValidateUrl()
        {
            try
            {
                new Uri(Url);
            }
            catch (Exception)
            {
                return "file:///android_asset/" + Url;
            }

            return Url;
        }
        
        internal class NoBrowserClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading (WebView view, string url)
            {
                // Returning false keeps every link inside this WebView instead of handing it to
                // another app.
                return false;
            }
        }
    }
}
