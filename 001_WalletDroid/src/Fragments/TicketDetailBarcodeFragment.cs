/*
 * Shows a ticket's Aztec barcode, its issuer reference and an optional colour-animation check on a
 * detail page. OnCreateView builds the barcode bitmap from Ticket.BarcodeLarge and recolours its
 * black pixels in UAT configurations. It also picks the icon and background colours from
 * ActivationResult, and adds a hidden ColourValidatorView when ActivationResult.Barcode is set.
 * Pressing the show button reveals that view and starts its timer with a WatermarkObserver, whose
 * ValidationEnded hides the view again and restores the button. Clicks on the info button are
 * forwarded as the ShowInformation event.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content.Res;
using Android.Util;
using Wallet.Droid.Utilities;
using TinyIoC;
using Wallet.Core.Interfaces;
using Android.Content;
using Wallet.Droid.Views;
using Wallet.Core.Models;
using Wallet.Core.RSP;

namespace Wallet.Droid.Fragments
{
    public class TicketDetailBarcodeFragment : BaseTicketDetailFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.TicketDetailBarcodeFragment, container, false);

            bool isUAT = TinyIoCContainer.Current.Resolve<IConfiguration>().isUAT;

            _barcodeView = view.FindViewById<ImageView>(Resource.Id.BarcodeViewImageView);
            // Converts 192 dp to pixels for this screen's density; the barcode is drawn square at
            // this size.
            int size = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 192, Activity.Resources.DisplayMetrics);

            Bitmap fbb = null;
            if(Ticket.BarcodeLarge!=null)
                fbb = BarcodeUtils.GenerateAztec(size, size, Ticket.BarcodeLarge);

            // With no large barcode data or no generated bitmap, the image view keeps whatever its
            // layout gives it.
            if(fbb!=null)
            {
                if (isUAT)
                {
                    // Changes black pixels to a certain colour
                    int pixelNums = fbb.Width * fbb.Height;
                    int[] pixels = new int[pixelNums];
                    Android.Graphics.Color c = Activity.Resources.GetColor(Resource.Color.UAT);

                    // Pixels are stored row by row, so pixel (i, j) is at index j * Width + i;
                    // e.g. in a 400-pixel-wide bitmap, (10, 2) is index 810.
                    fbb.GetPixels(pixels, 0, fbb.Width, 0, 0, fbb.Width, fbb.Height);
                    for (int i = 0; i < fbb.Width; i++)
                    {
                        for (int j = 0; j < fbb.Height; j++)
                        {
                            // Only exactly opaque black matches; every other pixel, including the
                            // background, is kept.
                            if (pixels[j * fbb.Width + i] == (int)Android.Graphics.Color.Black)
                            {
                                pixels[j * fbb.Width + i] = (int)c;
                            }
                        }
                    }

                    // Writes the recoloured array back before the bitmap is handed to the image
                    // view.
                    fbb.SetPixels(pixels, 0, fbb.Width, 0, 0, fbb.Width, fbb.Height);
                }

                _barcodeView.SetImageBitmap(fbb);
            } 
            

            _watermarkFrame = view.FindViewById<RelativeLayout>(Resource.Id.barcode_watermark_frame);

            TextView ticketTitleView = view.FindViewById<TextView>(Resource.Id.ticket_title_textview);
            View barcodeFrame = view.FindViewById<View>(Resource.Id.MainFrame);
            _info = view.FindViewById<Button>(Resource.Id.info);
            _info.Click += InfoOnClick;
            _showWatermarkButton = view.FindViewById<Button>(Resource.Id.show_watermark_button);
            TextView txtView = view.FindViewById<TextView>(Resource.Id.txtCoinView);

            int drawableID = Resource.Drawable.ic_flip_to_back_grey600_24dp;

            // Icon choice: grey when colour is off, the tertiary variant in UAT, and the primary
            // variant otherwise.
            if (ActivationResult.Colour)
            {
                if(isUAT)
                {
                    drawableID = Resource.Drawable.ic_flip_to_back_tertiary_24dp;
                }
                else
                {
                    drawableID = Resource.Drawable.ic_flip_to_back_primary_24dp;
                }
            }

            txtView.SetCompoundDrawablesWithIntrinsicBounds(drawableID, 0, 0, 0);

            // When this is false no validator view is created and the show button gets no click
            // handler.
            if (ActivationResult.Barcode)
            {
                // The validator and its frame both start hidden and appear only after the button
                // is pressed.
                _watermark = new ColourValidatorView(Activity);
                _watermark.Visibility = ViewStates.Gone;
                _watermarkFrame.Visibility = ViewStates.Gone;
                _watermarkFrame.AddView(_watermark);

                _showWatermarkButton.Click += (sender, args) => OnWatermarkValidationClick();
            }

            ticketTitleView.SetBackgroundColor(TitleBackgroundColour());
            txtView.SetBackgroundColor(TitleBackgroundColour());
            barcodeFrame.SetBackgroundColor(BarcodeBackgroundColour());
            ticketTitleView.Text = Ticket.IssuerRef;

            return view;
        }

        void InfoOnClick(object sender, EventArgs eventArgs)
        {
            OnShowInformation();
        }

        public event EventHandler ShowInformation;

        /// <summary>
        /// Copies the delegate to a local before the null check so that an unsubscribe between the
        /// check and the call cannot leave it null.
        /// </summary>
        protected virtual void OnShowInformation()
        {
            var handler = ShowInformation;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Order matters: SetTicket computes the colours and the seed flag that StartTimer checks,
        /// and with no seed StartTimer calls ValidationEnded at once, which hides the view again.
        /// </summary>
        private void OnWatermarkValidationClick()
        {
            _showWatermarkButton.Visibility = ViewStates.Gone;
            _watermarkFrame.Visibility = ViewStates.Visible;
            _watermark.Visibility = ViewStates.Visible;
            _watermark.SetTicket(Ticket);
            _watermark.StartTimer(new WatermarkObserver(this));
        }

        /// <summary>
        /// Lets the validator view reset this fragment's controls when its animation ends; the
        /// start needs no action.
        /// </summary>
        class WatermarkObserver : ColourValidatorView.IColourValidatorObserver
        {
            private readonly TicketDetailBarcodeFragment _frag;

            public WatermarkObserver(TicketDetailBarcodeFragment frag)
            {
                _frag = frag;
            }

            public void ValidationStarted()
            {
                return;
            }

            public void ValidationEnded()
            {
                _frag._showWatermarkButton.Visibility = ViewStates.Visible;
                _frag._watermark.Visibility = ViewStates.Gone;
                _frag._watermarkFrame.Visibility = ViewStates.Gone;
            }
        }

        private Button _info;
        private Button _showWatermarkButton;
        private RelativeLayout _watermarkFrame;
        private ImageView _barcodeView;
        private ColourValidatorView _watermark;
    }
}
