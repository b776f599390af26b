/*
 * Effect settings resolved through the effect name "Xamarin.BorderEffect". Defaults are a
 * transparent color, width 2, and the input border radius from the ThemeManager singleton.
 */
using Xamarin.Forms;
using Wallet.Utils;

namespace Wallet
{
	public class BorderColorEffect : RoutingEffect
    {
        public Color Color {
            get;
            set;
        }
        public int BorderWidth
        {
            set;
            get;
        }
        public int BorderRadius
        {
            set;
            get;
        }
        public BorderColorEffect() : base("Xamarin.BorderEffect")
        {
            Color = Color.Transparent;
            BorderWidth = 2;
            BorderRadius = ThemeManager.GetInstance().GetBorderRadiusInput();
        }
    }
}
