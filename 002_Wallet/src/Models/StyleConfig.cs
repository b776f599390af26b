namespace Wallet.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Styles of the controls of one page, each StyleElement named by its ControlId.
    /// </summary>
    public class StyleConfig
    {
        public string PageId { get; set; }

        public IList<StyleElement> Elements { get; set; }
    }
}
