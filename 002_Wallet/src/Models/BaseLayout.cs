namespace Wallet.Models
{
    using System.Collections.Generic;

    public class Validation
    {
        /// <summary>
        /// Gets or sets the regex for client side validation.
        /// </summary>
        /// <value>The regex.</value>
        public string Regex { get; set; }
    }

    /// <summary>
    /// One field of a server-driven form. IsRequired, IsEnabled and IsSecured are false when the
    /// JSON omits them.
    /// </summary>
    public class BaseElement
    {
        public string Id { get; set; }

        public ControlType Type { get; set; }

        public string PlaceholderValue { get; set; }

        public string DefaultValue { get; set; }

        public bool IsRequired { get; set; }

        public bool IsEnabled { get; set; }

        public Validation ValidationInfo { get; set; }

        public bool IsSecured { get; set; }

        public KeyboardType KeyboardType { get; set; }

        public Dictionary<string, bool> Dependencies { get; set; }
    }

    /// <summary>
    /// Layout for one form page. Elements keep the order in which they appear in the JSON.
    /// </summary>
    public class BaseLayout
    {
        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>The template.</value>
        public PageTemplate Template { get; set; }

        /// <summary>
        /// Gets or sets the theme identifier.
        /// </summary>
        /// <value>The theme identifier.</value>
        public int ThemeId { get; set; }

        /// <summary>
        /// Gets or sets the elements.
        /// </summary>
        /// <value>The elements.</value>
        public List<BaseElement> Elements { get; set; }
    }
}
