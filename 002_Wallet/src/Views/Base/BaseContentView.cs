using System;
using Wallet.Scenes.MyAccount;
using Xamarin.Forms;

namespace Wallet.Views.Base
{
    /// <summary>
    /// A part of a My Account page (summary, transactions, stored value account). The page calls
    /// Appearing and Disappearing as it shows and hides; the screen calls go to HeaderPage and do
    /// nothing when it is null.
    /// </summary>
    public abstract class BaseContentView : ContentView
    {
        protected BaseContentView(MyAccountPage page)
        {
            HeaderPage = page;
        }

        public MyAccountPage HeaderPage { get; private set; }

        public MyAccountViewModel ViewModel { get; set; }

        public virtual void Appearing()
        {
        }

        public virtual void Disappearing()
        {
        }

        public virtual void DisplayLoadError(Error err)
        {
            HeaderPage?.DisplayLoadError(err);
        }

        public virtual void ShowLoadingScreen(bool show, string message = null)
        {
            HeaderPage?.ShowLoadingScreen(show, message);
        }

        public virtual void ShowWebView(string url, string title = null)
        {
            HeaderPage?.ShowWebView(url, title);
        }

        public virtual void SetBorder(View view)
        {
            HeaderPage?.SetBorder(view);
        }

        public virtual void ShowPopupMessage(string msg, Action callbackOK = null, Action callbackCancel = null, string okString = "", string cancelString = "", string title = null)
        {
            HeaderPage?.ShowPopupMessage(msg, callbackOK, callbackCancel, okString, cancelString, title);
        }

        public virtual void ShowPopupMessage(string msg, Action callbackOK, Action callbackCancel)
        {
            HeaderPage?.ShowPopupMessage(msg, callbackOK, callbackCancel);
        }
    }
}
