/*
 * Caches screen size, a three-level density bucket and the font scaling factor from display
 * metrics. Init must run before the static properties hold anything but their defaults.
 */
using Android.Util;

namespace Wallet.Droid.Utilities 
{
	public class DensityHelper
	{
		public const int MEDIUM = 1;
		public const int HIGH = 2;
		public const int EXTRA_HIGH = 3;

		public  static int Density { get; private set; }
		public static float ScalingFactor { get; private set; }
		public static int Width { get; private set;}
		public static int Height { get; private set; }

		public static void Init(DisplayMetrics dm)
		{
			Width = dm.WidthPixels;
			Height = dm.HeightPixels;
			switch (dm.DensityDpi)
			{
			    case DisplayMetricsDensity.Low:
			    case DisplayMetricsDensity.Medium:
			        Density = MEDIUM;
			        break;
			    case DisplayMetricsDensity.Tv:
			    case DisplayMetricsDensity.High:
			        Density = HIGH;
			        break;
			    case DisplayMetricsDensity.Xhigh:
			        Density = EXTRA_HIGH;
			        break;
			    default:
			        // Densities with no case of their own fall back by value. Above Xhigh becomes
			        // EXTRA_HIGH and anything lower becomes MEDIUM, so 480 dpi maps to 3.
			        Density = dm.DensityDpi > DisplayMetricsDensity.Xhigh ? EXTRA_HIGH : MEDIUM;
			        break;
			}
			ScalingFactor = dm.ScaledDensity; 
		}
	}
}
