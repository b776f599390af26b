namespace Wallet.Models
{
    /// <summary>
    /// An entry picked by theme name.
    /// </summary>
    public class ThemePropertiesPair
    {
        public string Theme { get; set; }
    }
}
