namespace Wallet.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Visibility and texts of the controls of one page.
    /// </summary>
    public class PageConfig
    {
        public string PageId { get; set; }

        public IList<UIElement> Elements { get; set; }
    }
}
