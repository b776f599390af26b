/*
 * Web view element that exposes Uri and HtmlContentString as bindable properties and holds one
 * string callback, which callers trigger through InvokeAction.
 */
using System;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class HybridWebView : View
	{
        Action<string> action;
        public Action GestureHandler;

        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(HybridWebView), default(string));
        public string Uri
        {
            get {  return (string) GetValue(UriProperty);}
            set { SetValue(UriProperty, value); }
        }

        public static readonly BindableProperty HtmlContentStringProperty = BindableProperty.Create("HtmlContentString", typeof(string), typeof(HybridWebView), default(string));
        public string HtmlContentString
        {
            get { return (string)GetValue(HtmlContentStringProperty); }
            set { SetValue(HtmlContentStringProperty, value); }
        }

        /// <summary>
        /// Replaces any earlier callback, because only one is kept.
        /// </summary>
        public void RegisterAction(Action<string> callback)
        {
            action = callback;
        }

        /// <summary>
        /// After Cleanup, InvokeAction does nothing until a new callback is registered.
        /// </summary>
        public void Cleanup()
        {
            action = null;
        }

        public void InvokeAction(string data)
        {
            // Null data is dropped rather than passed to the callback.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }
    }
}
