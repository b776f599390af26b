/*
 * Record storing a theme name, an integer version and the theme's JSON text under an ID.
 */
namespace Wallet.Models.Network.Responses
{
    public class ThemeDBItem
    {
        public int ID { get; set; }
        public string ThemeName { get; set; }
        public int ThemeVersion { get; set; }
        public string JsonValue { get; set; }
    }
}
