/*
 * Holds the editable state behind the preferences screen. InitData copies the cached profile's
 * contact preferences into tempContactPrefs, the switch rows edit those copies, and a successful
 * save submits them and writes their Checked values back into the cached profile. Group names,
 * per-group items and the consent checkbox texts come from the sign-up content's contact consent.
 * Items are matched to copies by code, trimmed and compared case-insensitively.
 * HasAnySwitchesChanged and UpdateData pair copies with originals by index, so both lists keep the
 * same order and length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Wallet.Views;
using Wallet.Views.CustomControl;
using Plugin.SimpleLogger;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.ViewModels;
using Wallet.Utils;

namespace Wallet.Scenes.MyPreferences
{
    class MyPreferencesViewModel : HeaderBasePageViewModel<IMyPreferencesView>
    {
        /// <summary>
        /// Re-read from the memory cache on every access, so it reflects whatever is cached under
        /// "ProfileInfo" at that moment.
        /// </summary>
        private ProfileInfoResponse profileData => WalletExtension.GetMemCachedDataFromKey("ProfileInfo") as ProfileInfoResponse;
        
        private ContentConsent contactConsent => App.Instance.SignUpContent?.ContactConsent;
        private IList<ContactInterestGroup> groups => contactConsent?.ContactInterestGroups;
        /// <summary>
        /// Null when the sign-up configuration has no "MarketAdBoxView" entry; ChbFormFieldName
        /// reads Field from it directly.
        /// </summary>
        private DynamicForm formElement {
            get {
                DynamicForm element = null;
                WalletExtension.TryGetValue(App.Instance.appConfig.SignUps, "MarketAdBoxView", out element);
                return element;
            }
        }


        public List<string> GroupNames => groups.Select(element => element.GroupName).ToList<string>();
        public string ChbFormFieldName => formElement.Field;
        /// <summary>
        /// Falls back to Message.ContactConsent when the consent has no text of its own.
        /// </summary>
        public string ChbText => contactConsent.Text ?? Message.ContactConsent;
        public string ChbLinkText => contactConsent.LinkText ?? "";
        public string ChbEmbeddedPageUrl => contactConsent.EmbeddedPageUrl ?? "";
        public bool ChbIsEmbebdedPage => contactConsent.IsEmbeddedPage;
        public string ChbLinkContent => contactConsent.LinkContent;
        /// <summary>
        /// Written by the page from the checkbox state, or set to true when the checkbox control is
        /// hidden. It gates SaveBtn_Case2Async and SaveButton_Clicked.
        /// </summary>
        public bool isDataValid;
        /// <summary>
        /// Becomes true only after a submit succeeds and is never reset here.
        /// </summary>
        private bool isSaveChanged = false;
        List<Interest> tempContactPrefs = new List<Interest>();
        /// <summary>
        /// Clearing first means a repeat call discards any unsaved switch edits. A missing profile
        /// or a null preferences list leaves the copies empty.
        /// </summary>
        public void InitData()
        {
            tempContactPrefs.Clear();
            IList<Interest> all = profileData?.ContactPreferences;
            if (all != null)
            {
                foreach (Interest interest in all)
                {
                    Interest interestExtend = new Interest();
                    interestExtend.Copy(interest);
                    tempContactPrefs.Add(interestExtend);
                }
            }
        }
        public bool IsSaveChanged()
        {
            return isSaveChanged;
        }
        /// <summary>
        /// Compares each copy with the cached original at the same index and stops at the first
        /// difference. With no copies, it returns false.
        /// </summary>
        public bool HasAnySwitchesChanged() {
            for (int i = 0; i < tempContactPrefs.Count; i++)
            {
                if (tempContactPrefs[i].IsChanged(profileData?.ContactPreferences[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checked is cast from a nullable, so every copy needs a value here. Runs after a
        /// successful submit, making the cache match the copies.
        /// </summary>
        public void UpdateData()
        {

            for (int i = 0; i < tempContactPrefs.Count; i++)
            {
                bool val = (bool)tempContactPrefs[i].Checked;
                profileData.ContactPreferences[i].Checked = val;
            }
        }
        /// <summary>
        /// Finds the group whose GroupName equals text and returns the copies whose codes match its
        /// items, in the group's item order. Each matching copy gets DisplayText set from the item
        /// name. For example, an item code " Email " matches a copy coded "email".
        /// </summary>
        public List<Interest> ItemSourceForListType(int index, string text)
        {
            IList<Interest> all = tempContactPrefs;
            ContactInterestGroup group = null;
            WalletExtension.TryGetValue(groups, "GroupName", text, out group);
            List<Interest> result = new List<Interest>();
            // Null, not an empty list, when there are no copies or no group matches the text.
            if (all == null || group == null) return null;
            // This replaces the group's Items with the country-filtered list, so later
            // ItemSourceAll and ValidateSwitch calls iterate the filtered items for any group
            // already shown.
            group.Items = group.GetItemsFromCountryCode(profileData.GetCountryCode());
            
            foreach (var item in group.Items)
            {
                Interest found = all.Where(option => option.Code.Trim().ToLower().Equals(item.Code.Trim().ToLower())).FirstOrDefault();
                if (found != null)
                {
                    found.DisplayText = item.Name;
                    result.Add(found);                  
                }
            }
            return result;
        }    
        /// <summary>
        /// Collects matching copies across all groups in group order. A code listed in two groups
        /// is added twice, and copies whose code is in no group are left out of the submission.
        /// </summary>
        public List<Interest> ItemSourceAll()
        {
            IList<Interest> all = tempContactPrefs;
            List<Interest> result = new List<Interest>();
            foreach (var grp in groups)
            {           
                foreach (var item in grp.Items)
                {
                    Interest found = all.Where(option => option.Code.Trim().ToLower().Equals(item.Code.Trim().ToLower())).FirstOrDefault();
                    if (found != null)
                    {                     
                        result.Add(found);
                    }
                }
            }
            return result;
        }
        public bool ValidateSwitch()
        {
            IList<Interest> all = tempContactPrefs;
            foreach (var grp in groups)
            {
                foreach (var item in grp.Items)
                {
                    Interest found = all.Where(option => option.Code.Trim().ToLower().Equals(item.Code.Trim().ToLower())).FirstOrDefault();
                    if (found != null)
                    {
                        // Returns on the first copy that is on; Checked must hold a value for each
                        // matched copy.
                        if (found.Checked.Value == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public async Task HandleOpenLinkActionAsync(string fieldName, string htmlContentString)
        {
            // Only the "MarketAdBoxView" field opens anything; other field names do nothing.
            if (0 == string.Compare("MarketAdBoxView", fieldName))
            {
                if (!ChbIsEmbebdedPage)
                {
                    // In non-embedded mode, the argument is HTML content shown in a pushed
                    // WebViewPage.
                    await App.Instance.MainContentPage.Navigation.PushAsync(new WebViewPage(htmlContentString, "MarketAdBoxView"));
                         
                     
                }
                else
                {

                    var url = htmlContentString;
                    // In embedded mode, the argument is a URL; an empty one opens nothing.
                    if (string.IsNullOrEmpty(url))
                    {
                        return;
                    }
                    var content = new WebViewPage(url, false);
                    content.ShowLogo(false);
                    App.Instance.MainContentPage.ShowMenuChildPage(content, new Models.MenuItem("menu_webViewPage"));

                }
             }
           
        }
        /// <summary>
        /// Submits without checking consent; the page uses it when consent is configured as not
        /// mandatory.
        /// </summary>
        public async Task SaveBtn_Case1Async()
        {
            TrackingManager.GetInstance().Action_UpdatePreferences();
            var list = ItemSourceAll();
            await SubmitContactPrefAsync(list);
           

           
        }
        public async Task SaveBtn_Case2Async()
        {
            TrackingManager.GetInstance().Action_UpdatePreferences();
            if (isDataValid)
            {
                var list = ItemSourceAll();
                await SubmitContactPrefAsync(list);
            }
            else
            {
                View.ShowPopupMessage(Message.PleaseAcceptMarketAd);
            }
         
        }
        /// <summary>
        /// Same consent gate as SaveBtn_Case2Async, but without the tracking call, and as an async
        /// void event handler.
        /// </summary>
        public async void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (isDataValid)
            {
                var list = ItemSourceAll();
                await SubmitContactPrefAsync(list);
            }
            else
            {
                View.ShowPopupMessage(Message.PleaseAcceptMarketAd);
            }
        }
        /// <summary>
        /// Shows the loading screen, converts each interest to a CodeVal and submits them with the
        /// customer number. On success, it shows the success popup and copies the states into the
        /// cached profile, so HasAnySwitchesChanged then returns false. On failure, it sends an
        /// exception report and leaves the cache unchanged. The loading screen is hidden in every
        /// case.
        /// </summary>
        private async Task SubmitContactPrefAsync(List<Interest> interests)
        {
            View.ShowLoadingScreen(true);
            try
            {

                var interestsTemp = new List<CodeVal>();
                foreach (var interest in interests)
                {
                    interestsTemp.Add(new CodeVal(interest));
                }
                await WalletService.SubmitContactPref(
                    new SubmitContactPrefBody
                    {
                        CustomerNumber = AppSettings.Instance.CustomerNumber,                 
                        ContactPreferences = interestsTemp
                    }
                );

                View.ShowPopupMessage(Message.ProfileUpdateSuccess);
                isSaveChanged = true;
                UpdateData();
            }
            catch(Exception ex)
            {
                // Common Error
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            finally
            {
                View.ShowLoadingScreen(false);
            }
        }
    }
}
