/*
 * Extends GetProfileBody with a nullable dob, so the date can be left unset.
 */
using Newtonsoft.Json;
using System;

namespace Wallet
{
    public class UpdateContactConsentBody : Models.Network.Requests.GetProfileBody
    {
        [JsonProperty("dob")]
        public DateTime? Dob { get; set; }
    }
}
