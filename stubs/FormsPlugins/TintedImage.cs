// Stand-in for Plugin.CrossPlatformTintedImage: an Image that keeps its tint colour; the renderer that would tint it is not here.
using Xamarin.Forms;

namespace Plugin.CrossPlatformTintedImage.Abstractions
{
    public class TintedImage : Image
    {
        public Color TintColor { get; set; }
    }
}
