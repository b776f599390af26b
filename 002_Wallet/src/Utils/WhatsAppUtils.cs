using System.Net;
using System;
using Xamarin.Forms;
using Wallet.Helpers;
using System.Globalization;
using Xamarin.Essentials;

namespace Wallet.Utils
{
    public class WhatsAppUtils
    {
        /// <summary>
        /// Lazily created by GetInstance and shared by every caller.
        /// </summary>
        static private WhatsAppUtils instance = null;

        //singleton constructor
        public WhatsAppUtils()
        {

        }

        public static WhatsAppUtils GetInstance()
        {
            if (instance == null)
            {
                instance = new WhatsAppUtils();
            }
            return instance;
        }

        public void ChatWithEmptyMsg(string phoneNumber)
        {
            Chat(phoneNumber, "");
        }

        private string CombineMsg(string phoneNumber, string contentMsg)
        {
            string whatsAppUrl = "whatsapp://send?phone=" + phoneNumber;
            if (!string.IsNullOrWhiteSpace(contentMsg))
            {
                whatsAppUrl += "&text=" + WebUtility.UrlEncode(contentMsg);
            }
            return whatsAppUrl;
        }

        private void OpenWhatsApp_iOSApp(string phoneNumber, string contentMsg)
        {
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    // If Hardware.IsWhatsAppInstalled returns false, the store page opens instead
                    // of the chat URL.
                    if (!Hardware.IsWhatsAppInstalled())
                    {
                        await OpenWhatsAppStore();
                        return;
                    }
                    await Launcher.OpenAsync(CombineMsg(phoneNumber, contentMsg));
                }
                catch (Exception ex)
                {
                    _ = ex;
                    await OpenWhatsAppStore();
                }
            });
        }

        private void OpenWhatsApp_AndroidApp(string phoneNumber, string contentMsg)
        {
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    // Any exception from opening the URL falls through to the catch, which opens
                    // the Play Store page instead.
                    await Browser.OpenAsync(CombineMsg(phoneNumber, contentMsg));
                }
                catch (Exception ex)
                {
                    _ = ex;
                    await OpenWhatsAppStore();
                }
            });
        }

        public void Chat(string phoneNumber, string contentMsg)
        {
            // Any platform other than iOS takes the Android path.
            if (Device.RuntimePlatform == "iOS")
            {
                OpenWhatsApp_iOSApp(phoneNumber, contentMsg);
                return;
            }
            OpenWhatsApp_AndroidApp(phoneNumber, contentMsg);
        }



        public async System.Threading.Tasks.Task OpenWhatsAppStore()
        {

            try
            {
                if (Device.RuntimePlatform == "Android")
                {
                    await Browser.OpenAsync("https://play.google.com/store/apps/details?id=com.whatsapp", BrowserLaunchMode.External);
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    // The region code is lowercased for the App Store path, so "GB" becomes
                    // ".../gb/app/...".
                    var m = RegionInfo.CurrentRegion.Name.ToLower();
                    await Browser.OpenAsync("https://apps.apple.com/" + m + "/app/whatsapp-messenger/id310633997", BrowserLaunchMode.External);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
