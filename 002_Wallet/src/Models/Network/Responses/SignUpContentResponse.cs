/*
 * Sign-up screen content: consent text and links, user consent sections, receipt upload text, a
 * banner, and interest and age-group lists. ContentConsent and ContactInterestGroup narrow their
 * contact options to a country code, handing the per-item rules to Interest and ContactPrefItem.
 * SectionContent decides whether a consent link resolves to an embedded page address or to
 * supplied HTML.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Wallet.Models.Network.Requests;
using Wallet.Views.CustomControl;

namespace Wallet.Models.Network.Responses
{
    public class SignUpContentResponse
    {
        [JsonProperty("contactConsent")]
        public ContentConsent ContactConsent { get; set; }

        [JsonProperty("userConsents")]
        public IList<SectionContent> UserConsents { get; set; }

        [JsonProperty("receiptUploadContent")]
        public string ReceiptUploadContent { get; set; }

        [JsonProperty("signupScreenBanner")]
        public string SignupScreenBanner { get; set; }

        public IList<Interest> Interests { get; set; }

        public IList<Interest> AgeGroups { get; set; }
    }

    /// <summary>
    /// Variant that adds salutation options as TextOption entries and leaves the base fields
    /// unchanged.
    /// </summary>
    public class CYLEBEXSignUpContentResponse : SignUpContentResponse
    {
        public IList<TextOption> Salutations { get; set; }
    }

    public class ContentConsent
    {
        [JsonProperty("contactType")]
        public IList<string> ContactType { get; set; }

        [JsonProperty("contact3rdType")]
        public IList<ContactInterestGroup> ContactInterestGroups { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("linkText")]
        public string LinkText { get; set; }

        [JsonProperty("linkContent")]
        public string LinkContent { get; set; }

        [JsonProperty("isEmbeddedPage")]
        public bool IsEmbeddedPage { get; set; }

        [JsonProperty("embeddedPageUrl")]
        public string EmbeddedPageUrl { get; set; }

        /// <summary>
        /// Builds new groups rather than editing the originals. Each keeps its GroupName and gets
        /// only the items allowed for countryCode. A group stays in the result even when none of
        /// its items qualify. ContactInterestGroups must be non-null.
        /// </summary>
        public IList<ContactInterestGroup> GetContact3rdTypeFromCountryCode(string countryCode = "")
        {
            IList<ContactInterestGroup> items = new List<ContactInterestGroup>();
            foreach (var item in ContactInterestGroups)
            {
                ContactInterestGroup itemNew = new ContactInterestGroup()
                {
                    GroupName = item.GroupName,
                    Items = item.GetItemsFromCountryCode(countryCode)
                };
                items.Add(itemNew);
            }
            return items;
        }

        public IList<string> GetContactTypeFromCountryCode(string countryCode = "")
        {
            IList<string> items = new List<string>();
            foreach (var item in ContactType)
            {
                // Wraps each contact type string in a throwaway Interest so that
                // TextCountryCodeRestrict can read its restriction text.
                string strReg = new Interest() { DisplayText = item }.TextCountryCodeRestrict();
                // No restriction text means the type applies to every country.
                if (string.IsNullOrEmpty(strReg))
                {
                    items.Add(item);
                }
                else
                {
                    // A restricted type is kept only for a non-empty country code that appears as
                    // a substring of the restriction text. The default empty code therefore drops
                    // every restricted type.
                    if (!string.IsNullOrEmpty(countryCode) && strReg.Contains(countryCode))
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }
    }

    public class ContactInterestGroup
    {
        public string GroupName { get; set; }
        public IList<ContactPrefItem> Items { get; set; }
        /// <summary>
        /// Items for which HasAllCountries is true are always kept; others are kept only when
        /// HasSomeCountries accepts countryCode. The result keeps the order of Items.
        /// </summary>
        public IList<ContactPrefItem> GetItemsFromCountryCode(string countryCode = "")
        {
            IList<ContactPrefItem> items = new List<ContactPrefItem>();
            foreach (var itemIn in Items)
            {
                if (itemIn.HasAllCountries())
                {
                    items.Add(itemIn);
                }
                else if (itemIn.HasSomeCountries(countryCode))
                {
                    items.Add(itemIn);
                }
            }
            return items;
        }
    }

    public class SectionContent
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("linkText")]
        public string LinkText { get; set; }

        [JsonProperty("linkContent")]
        public string LinkContent { get; set; }

        [JsonProperty("isEmbeddedPage")]
        public bool IsEmbeddedPage { get; set; }

        /// <summary>
        /// Has a non-empty default URL, which stays when the key is absent.
        /// </summary>
        [JsonProperty("embeddedPageUrl")]
        public string EmbeddedPageUrl { get; set; } = "https://www.google.com";

        /// <summary>
        /// Returns the embedded page URL only when IsEmbeddedPage is true, otherwise "".
        /// </summary>
        public string GetLinkContent {
            get
            {
                if (!IsEmbeddedPage) { return ""; }
                return EmbeddedPageUrl;
            }
        }

        /// <summary>
        /// Falls back to the link content only when htmlContent is empty and the link has no '|',
        /// i.e. splits into fewer than two parts. A non-embedded section gives "" that way. With a
        /// link such as "a|b", or with non-empty htmlContent, htmlContent is returned unchanged,
        /// even if it is empty.
        /// </summary>
        public string ConvertHtmlContent(string htmlContent)
        {
            var values = GetLinkContent.Split('|');
            if (string.IsNullOrEmpty(htmlContent) && values.Length < 2)
            {
                return GetLinkContent;
            }
            return htmlContent;
        }
    }
}
