// Stand-in for Xamarin.CustomControls.ProgressBarView: a Xamarin.Forms ProgressBar with the colour and label settings kept.
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    public class ProgressBarView : ProgressBar
    {
        public Color Color
        {
            get { return ProgressColor; }
            set { ProgressColor = value; }
        }

        public bool ShowLabel { get; set; }
    }
}
