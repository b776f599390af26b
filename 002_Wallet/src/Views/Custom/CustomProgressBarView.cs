/*
 * Wraps a third-party progress bar in a borderless, clipped frame so it can carry control and page
 * ids and take the app's theme and display settings. Progress and ForegroundColor forward straight
 * to the inner bar, and animateProgress moves it gradually instead of jumping.
 */
using System;
using Wallet.Helpers;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomProgressBarView : Frame, ICustomControl
    {
        Xamarin.CustomControls.ProgressBarView progressBar;
        public double Progress { get => progressBar.Progress; set => progressBar.Progress = value; }
        public Color ForegroundColor { get=>progressBar.Color; set => progressBar.Color = value; }

        public string ControlId { get; set; }
        public string ControlType => WalletExtension.BaseClassName(GetType());

        public string PageId { get; set; }
        public string RunTimeStyleClass { get; set; }

        public CustomProgressBarView(string id=null, string pageId=null)
        {
            ControlId = id;
            PageId = pageId;
            this.Padding = 0;
            this.IsClippedToBounds = true; //make sure it will not extend over its boundaries
            // The background is copied from the frame at this point, before ApplyTheme below runs;
            // the bar starts at 10 with no text label.
            progressBar = new Xamarin.CustomControls.ProgressBarView()
            {
                BackgroundColor = this.BackgroundColor,
                Color = Color.Green,
                ShowLabel = false,
                Progress = 10
            };
            var stackLayout = new StackLayout();
            stackLayout.Children.Add(progressBar);
            Content = stackLayout;
            // Theme and display config run last, once the frame's content is in place.
            ThemeHelper.ApplyTheme(this);
            LayoutHelper.ApplyDisplayConfig(this);
        }

        public void animateProgress(double progress, uint length, Easing easing)
        {
            progressBar.ProgressTo(progress, length, easing);
        }
    }
}
