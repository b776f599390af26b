/*
 * Supplies data for a contact-preference table. The groups for the user's country come from the
 * sign-up contact consent, filtered by the country code of the cached profile. Item lists are
 * built by matching each group item's code against the preferences saved in that profile. The
 * profile, consent and form entry are read again on every property access rather than held. The
 * constructor dereferences the consent and the profile, so both must be available when it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using XLabs;
using static Wallet.Helpers.WalletExtension;

namespace Wallet.Views.CustomControl
{
    public class ContactPrefTableViewModel
    {
        public bool isDataValid = false;
        /// <summary>
        /// The `as` cast yields null when the cache key is missing or holds another type.
        /// </summary>
        private ProfileInfoResponse profileData => Helpers.WalletExtension.GetMemCachedDataFromKey("ProfileInfo") as ProfileInfoResponse;
        private ContentConsent contactConsent => App.Instance.SignUpContent?.ContactConsent;
        private Models.DynamicForm formElement
        {
            get
            {
                Models.DynamicForm form = null;
                // form stays null when no "MarketAdBoxView" entry exists, and ChbFormFieldName
                // needs that entry to be present.
                Helpers.WalletExtension.TryGetValue(App.Instance.appConfig.SignUps, "MarketAdBoxView", out form);
                return form;
            }
        }
        public string ChbFormFieldName { get => formElement.Field; }
        /// <summary>
        /// Falls back to the built-in Message text only when the consent text is null; the consent
        /// itself must exist.
        /// </summary>
        public string ChbText => contactConsent.Text ?? Message.ContactConsent;
        public string ChbLinkText => contactConsent.LinkText ?? Message.ContactConsent1;
        public string ChbLinkContent => contactConsent.LinkContent;


        public IList<ContactInterestGroup> groups { get; set; } = new List<ContactInterestGroup>();
        /// <summary>
        /// One name per group in group order; duplicate names are kept.
        /// </summary>
        public List<string> GroupNames { get => groups.Select(element => element.GroupName).ToList(); }

        public ContactPrefTableViewModel()
        {
            groups = contactConsent.GetContact3rdTypeFromCountryCode(profileData.GetCountryCode());
        }
        public string getCountryCode()
        {
            return profileData.GetCountryCode();
        }
        /// <summary>
        /// Returns the largest Items count of any group, for example 5 for groups holding 3 and 5
        /// items, and 0 when there are no groups.
        /// </summary>
        public int MaxItemCount()
        {
            int max = 0;
            foreach (var g in groups)
            {
                if (max < g.Items.Count)
                    max = g.Items.Count;
            }
            return max;
        }

        /// <summary>
        /// Finds the group whose GroupName equals text. Unlike ItemSourceAll, it returns null
        /// instead of an empty list when the profile has no preferences or no group matches.
        /// </summary>
        public List<Interest> ItemSourceForListType(int index, string text)
        { 
            var allItems = profileData?.ContactPreferences;
            ContactInterestGroup group = null;
            Helpers.WalletExtension.TryGetValue(groups, "GroupName", text, out group);
            if (allItems == null || group == null)
                return null;

            List<Interest> listOption = new List<Interest>();
            foreach (ContactPrefItem item in group.Items)
            {
                // Codes are trimmed and lower-cased on both sides, so " Email" matches "email".
                // Only the first matching preference is taken, and items without a match are
                // skipped, so the result can be shorter than group.Items.
                var returnVal = allItems.Where(option => option.Code.Trim().ToLower().Equals(item.Code.Trim().ToLower())).FirstOrDefault();
                if (returnVal != null)
                    listOption.Add(returnVal);
            }
            return listOption;
        }

        /// <summary>
        /// Concatenates the matches of every group in group order; an item code present in two
        /// groups yields its preference twice. This returns an empty list, not null, when the
        /// profile has no preferences.
        /// </summary>
        public List<Interest> ItemSourceAll()
        {
            var allItems = profileData?.ContactPreferences;
            var listOption = new List<Interest>();
            if (allItems == null)
                return listOption;
            foreach (var group in groups)
            {
                foreach (ContactPrefItem item in group.Items)
                {
                    var returnVal = allItems.Where(option => option.Code.Trim().ToLower().Equals(item.Code.Trim().ToLower())).FirstOrDefault();
                    if (returnVal != null)
                        listOption.Add(returnVal);
                }
            }
            return listOption;
        }
    }
}
