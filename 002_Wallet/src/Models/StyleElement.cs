namespace Wallet.Models
{
    using System.Collections.Generic;
    using Wallet.Models.Network.Requests;

    /// <summary>
    /// Property values applied by name to a control type, a style class or one control.
    /// </summary>
    public class StyleElement
    {
        public string Name { get; set; }

        public string StyleClass { get; set; }

        public bool IsCommonStyleSkipped { get; set; }

        public IList<Property> Properties { get; set; }
    }
}
