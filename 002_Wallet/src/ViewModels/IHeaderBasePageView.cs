/*
 * Defines the members every header-based page shares on top of MvvmView: web views, loading
 * overlays, load errors, borders, popups, tab bar and unread-count refresh.
 */
using System;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Xamarin.Forms;

namespace Wallet.ViewModels
{
    public interface IHeaderBasePageView : MvvmView
    {
        void ShowWebView(string url, string title = null);
        void ShowLoadingScreen(bool show, string message = null);
        void DisplayLoadError(Error err);
        void SetBorder(View view);
        /// <summary>
        /// OK and Cancel default to empty strings and both callbacks to null, so a caller may pass
        /// only a message.
        /// </summary>
        void ShowPopupMessage(string message, Action callbackOK = null, Action callbackCancel = null, string OK = "", string Cancel = "", string title = null);
        void UpdateTabBarLayout();
        void UpdateUI_NumberUnreadMsg();
    }
}
