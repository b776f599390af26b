namespace Wallet.Models
{
    /// <summary>
    /// A text in one language (Lang is the language code).
    /// </summary>
    public class LangValuePair
    {
        public string Lang { get; set; }

        public string Value { get; set; }
    }
}
