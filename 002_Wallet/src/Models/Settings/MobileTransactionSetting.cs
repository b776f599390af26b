/*
 * Maps one JSON interaction entry to its code, its name and whether tracking is allowed.
 */
using Newtonsoft.Json;
using Wallet.Utils;

namespace Wallet.Models.Settings
{
    public class MobileTransactionSetting
    {
        [JsonProperty("interactionCode")]
        public InteractionCode InteractionCode { get; set; }

        [JsonProperty("interactionName")]
        public string InteractionName { get; set; }

        [JsonProperty("allowTrack")]
        public bool AllowTrack { get; set; }
    }
}
