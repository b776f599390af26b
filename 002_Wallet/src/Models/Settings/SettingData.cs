/*
 * Wraps a single settings string in one settable property.
 */
namespace Wallet.Models.Settings
{
    public class SettingData
    {
        public string SettingString { get; set; }
    }
}
