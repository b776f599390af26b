/*
 * A CustomLabel that carries settings for a highlighted span and an optional click delegate. The
 * constructor defaults to empty highlight text, underline and bold turned on, and a transparent
 * highlight color. ControlType reports the fixed string "Label".
 */
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CustomSpannableLabel : CustomLabel
    {
        /// <summary>
        /// Receives the label that was clicked.
        /// </summary>
        public delegate void SpannableOnClicked(CustomSpannableLabel view);

        public string HighLightText
        {
            get;
            set;
        }

        public Color HighLightColor
        {
            get;
            set;
        }

        public bool HighLightUnderline
        {
            get;
            set;
        }

        public bool HighLightBold 
        {  
            get; 
            set; 
        }

        public SpannableOnClicked SpannableOnClickedDelegate
        {
            get;
            set;
        }

        public override string ControlType
        {
            get
            {
                return "Label";
            }
        }

        public CustomSpannableLabel(string id = null, string pageId = null, Models.Theme theme = null) : base(id, pageId, theme)
        {
            HighLightText = "";
            HighLightUnderline = true;
            HighLightBold = true;
            HighLightColor = Color.Transparent;
        }

    }
}
