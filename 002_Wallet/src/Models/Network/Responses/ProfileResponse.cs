/*
 * Base profile payload from the server, shared through inheritance by CustomizeProfileResponse and
 * ProfileInfoResponse. It holds identity, contact, address and preference fields, plus interest
 * lists and member flags. GetCountryCode maps the stored country name back to a lookup value from
 * the app configuration.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Models.Network.Requests;

namespace Wallet.Models.Network.Responses
{
    public class ProfileResponse
    {
        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("ic")]
        public string Ic { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("genderCode")]
        public string GenderCode { get; set; }

        [JsonProperty("stateCode")]
        public string StateCode { get; set; }

        [JsonProperty("mobileNumber")]
        public string MobileNumber { get; set; }

        [JsonProperty("mobileCountryCode")]
        public string MobileCountryCode { get; set; }

        [JsonProperty("countryOfResidence")]
        public string CountryOfResidence { get; set; }

        /// <summary>
        /// Nullable, so a JSON null for dob is accepted.
        /// </summary>
        [JsonProperty("dob")]
        public DateTime? Dob { get; set; }

        [JsonProperty("address1")]
        public string Address1 { get; set; }

        /// <summary>
        /// address4 is declared before address2 and address3; the JSON keys, not the declaration
        /// order, decide which value lands where.
        /// </summary>
        [JsonProperty("address4")]
        public string Address4 { get; set; }

        [JsonProperty("address2")]
        public string Address2 { get; set; }

        [JsonProperty("address3")]
        public string Address3 { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("interests")]
        public IList<Interest> Interests { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can enumerate it when the key is absent; Interests
        /// and Properties have no such default and stay null.
        /// </summary>
        [JsonProperty("GroupCheckListCustomField")]
        public IList<Interest> GroupCheckListCustomField { get; set; } = new List<Interest>();

        [JsonProperty("customProperties")]
        public IList<Property> Properties { get; set; }

        [JsonProperty("memberProperties")]
        public MemberProperties MemberProperties { get; set; }

        [JsonProperty("languagePreference")]
        public string LanguagePreference { get; set; }

        /// <summary>
        /// Finds the first profile config entry whose Field is "CountryBox". It then takes the
        /// first lookup item whose Display equals CountryOfResidence and returns its Value. With no
        /// CountryBox entry, or a null Value, it returns "". E.g. Display "Singapore" with Value
        /// "SG" returns "SG".
        /// </summary>
        public string GetCountryCode()
        {
            var dynamic = App.Instance.appConfig.Profiles.Where(item => item.Field == "CountryBox").FirstOrDefault();
            return dynamic?.ListLookupData.Where(item => item.Display == CountryOfResidence).FirstOrDefault().Value ?? "";
        }
    }

    /// <summary>
    /// Keeps contact preferences as an Interest list, whereas CustomizeProfileResponse keeps them
    /// as a ContactPreference object of flags.
    /// </summary>
    public class ProfileInfoResponse : ProfileResponse
    {
        [JsonProperty("contactPreferences")]
        public IList<Interest> ContactPreferences { get; set; }
    }

    /// <summary>
    /// These flags carry no JsonProperty attribute and are bound by property name.
    /// </summary>
    public class MemberProperties
    {
        public bool ChildrenAgeUnder { get; set; }

        public bool NricfinExists { get; set; }
    }
}
