namespace Wallet.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// A text set on the control property Name: Value, or its ValueLang entry for the current
    /// language.
    /// </summary>
    public class TextDef
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public IList<LangValuePair> ValueLang { get; set; }
    }
}
