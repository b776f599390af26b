/*
 * Login result deserialized from JSON. It holds the account numbers, the session token, its expiry
 * as a raw string, a flag for a forced password change, and lists of web resources to preload for
 * the home and my-account pages. Both lists start empty, so a response that omits them still gives
 * non-null collections.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;


namespace Wallet
{
	public class LoginResponse
    {

        [JsonProperty(("customerNumber"))]
        public string CustomerNumber { get; set; }

        [JsonProperty("memberNumber")]
        public string MemberNumber { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("expiryDate")]
        public string ExpiryDate { get; set; }
        [JsonProperty("needPasswordChange")]
        public bool? NeedPasswordChange { get; set; }

        [JsonProperty("oldPassword")]
        public string OldPassword { get; set; }

        DateTime? expiredDate;
        /// <summary>
        /// Parses ExpiryDate with Convert.ToDateTime, passes it through UtcToLocalizedDate and
        /// caches the result on first read, so later changes to ExpiryDate are not reflected. A
        /// null or empty ExpiryDate gives null, and an unparsable one throws FormatException.
        /// </summary>
        public DateTime? ExpiredDate {
            get
            {
                if(string.IsNullOrEmpty(ExpiryDate))
                {
                    return null;
                }
                if(expiredDate.HasValue==false)
                {
                    this.expiredDate = Convert.ToDateTime(this.ExpiryDate).UtcToLocalizedDate();
                }
                return this.expiredDate;
            }
        }

        [JsonProperty("preLoadHomePageWebContentResources")]
        public IList<PreLoadResourcesInfo> ListPreLoadResInfos { get; set; } = new List<PreLoadResourcesInfo>();

        [JsonProperty("preLoadMyAccountWebContentResources")]
        public IList<PreLoadResourcesInfo> ListPreLoadResInfos_MyAccount { get; set; } = new List<PreLoadResourcesInfo>();
    }
}
