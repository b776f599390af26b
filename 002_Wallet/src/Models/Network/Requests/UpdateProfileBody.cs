/*
 * Request body that sends a ProfileResponse back under the key "profile", together with a profile
 * token.
 */
using Wallet.Models.Network.Responses;
using Newtonsoft.Json;
using Wallet.Utils;

namespace Wallet.Models.Network.Requests
{
    public class UpdateProfileBody
    {
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }
        [JsonProperty("profile")]
        public ProfileResponse ProfileInfo { get; set; }
    }
}
