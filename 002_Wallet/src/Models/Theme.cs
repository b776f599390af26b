namespace Wallet.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// A theme as the theme JSON (an array of themes) holds it: styles per control type, style
    /// classes, per-page styles and named colours. Its images are embedded resources under
    /// Resources/Themes/&lt;Name&gt;/Images.
    /// </summary>
    public class Theme
    {
        public string Name { get; set; }

        public bool IsNewLayoutStyle { get; set; }

        public IList<StyleElement> TypeStyles { get; set; }

        public IList<StyleElement> StyleClasses { get; set; }

        public IList<StyleConfig> StyleConfigs { get; set; }

        /// <summary>
        /// Colour name (Key) to hex text (Value); a style value "*name" refers to one.
        /// </summary>
        public IList<KeyVal> Colors { get; set; }

        /// <summary>
        /// Manifest resource prefix of this theme's images.
        /// </summary>
        public string ImagesPath()
        {
            return "Wallet.Resources.Themes." + Name + ".Images.";
        }

        /// <summary>
        /// Manifest resource prefix of the images used when a theme lacks one (the Retail theme,
        /// the one unknown packages get).
        /// </summary>
        public static string DefaultImagesPath()
        {
            return "Wallet.Resources.Themes.Retail.Images.";
        }
    }
}
