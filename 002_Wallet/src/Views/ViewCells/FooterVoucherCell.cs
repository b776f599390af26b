/*
 * Builds a list cell whose whole view is one red AbsoluteLayout with no margin or padding, keeps
 * an optional page identifier, and sends taps on that view to HandleTapGesture.
 */
using Xamarin.Forms;
using Wallet.Utils;
using Wallet.Views.Custom;
using FFImageLoading.Forms;
using Wallet.Models.Network;
using Wallet.Helpers;

namespace Wallet.Views.ViewCells
{
    public class FooterVoucherCell : ViewCell
    {
        public string PageId { get; set; }

        public FooterVoucherCell(string pageId = null)
        {
            PageId = pageId;

            BuildUI();

            // BuildUI has to run first, because the recognizer is attached to the View that
            // BuildUI assigns.
            this.View.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    HandleTapGesture();
                })
            });
        }

        void BuildUI()
        {

            AbsoluteLayout mainLayout = new AbsoluteLayout()
            {
                BackgroundColor = Color.Red,
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };


            this.View = mainLayout;
        }
        public void HandleTapGesture()
        {
        }
    }
}
