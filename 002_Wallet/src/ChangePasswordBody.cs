/*
 * Password-change request body. It adds the old password, the new password and a security question
 * and answer to the fields inherited from GetProfileBody, each under its camelCase JSON key.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class ChangePasswordBody : Models.Network.Requests.GetProfileBody
    {
        [JsonProperty("oldPassword")]
        public string OldPassword { get; set; }

        [JsonProperty("passwordQuestion")]
        public string PasswordQuestion { get; set; }

        [JsonProperty("passwordAnswer")]
        public string PasswordAnswer { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

    }
}
