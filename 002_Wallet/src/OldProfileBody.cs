/*
 * Old-profile part of a login request. Its constructor copies the stored old-profile member number
 * and token from App.Instance.AppSettings.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class OldProfileBody
    {
        [JsonProperty("memberNumber")]
        public string MemberNumber { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        public OldProfileBody()
        {
            this.MemberNumber = App.Instance.AppSettings.OldProfileMemberNumber;
            this.Token = App.Instance.AppSettings.OldProfileToken;
        }
    }
}
