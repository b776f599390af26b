/*
 * Password policy settings: integer Min and Max values, five boolean flags and a string of allowed
 * special characters, with no logic of its own.
 */
namespace Wallet.Models.JsonModels
{
    class PasswordPolicyConfig
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public bool Letter { get; set; }
        public bool Number { get; set; }
        public bool LCase { get; set; }
        public bool UCase { get; set; }
        public bool SCase { get; set; }
        public string AllowedSpecial { get; set; }
    }
}
