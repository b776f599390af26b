/*
 * Extends GetProfileBody with pushToken and oldProfile objects, both created up front so they
 * serialize as objects unless reassigned.
 */
using Wallet.Models.Network.Requests;
using Newtonsoft.Json;

namespace Wallet
{
    public class GetMemberInfoBody : GetProfileBody
    {
        [JsonProperty("pushToken")]
        public PushTokenBody PushToken { get; set; } = new PushTokenBody();

        [JsonProperty("oldProfile")]
        public OldProfileBody OldProfile { get; set; } = new OldProfileBody();
    }
}
