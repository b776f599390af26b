// Stand-in for the PhotoViewerTest sample controls: PhotoView is an Image of the named picture that reports taps, SpinnerView an activity indicator, RoundedBox a box with rounded corners.
using System;
using Xamarin.Forms;

namespace PhotoViewerTest
{
    public class PhotoView : Image
    {
        string imageName;

        public PhotoView()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => Tap?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }

        public event EventHandler Tap;

        public string ImageName
        {
            get { return imageName; }
            set
            {
                imageName = value;
                Source = value;
            }
        }
    }

    public class SpinnerView : ActivityIndicator
    {
        public bool IsBusy
        {
            get { return IsRunning; }
            set { IsRunning = value; }
        }
    }

    public class RoundedBox : BoxView
    {
    }
}
