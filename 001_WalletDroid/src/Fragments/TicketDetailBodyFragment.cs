/*
 * Builds the lower part of a ticket detail screen: it inflates the body layout, shows the activate
 * and barcode buttons only when the ticket's ActivationResult allows them, and picks and colours a
 * bottom banner. Button clicks are not acted on here but raised as the Activate and ShowBarcode
 * events for a parent to handle. Ticket and ActivationResult must be set before OnCreateView runs,
 * since every visibility choice reads them.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using TinyIoC;

namespace Wallet.Droid.Fragments
{
    public class TicketDetailBodyFragment : BaseTicketDetailFragment
    {
        private TextView _activationTitle;

        private Button _barcode;
        private Button _activate;

        private ViewGroup _container;

        private TextView _activationDate;

        private TextView _bottomBanner;

        public event EventHandler Activate;

        public event EventHandler ShowBarcode;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.Ticket_Detail_Body, container, false);

            _activationTitle = view.FindViewById<TextView>(Resource.Id.ToolbarTitle);

            _container = (ViewGroup) view.FindViewById(Resource.Id.DetailBody2);

            _activate = view.FindViewById<Button>(Resource.Id.DetailActivateButton);

            // Activation needs both an activatable result and a large barcode; if either is
            // missing the button is removed from the layout (Gone), not just hidden.
            if (ActivationResult.Activatable && Ticket.BarcodeLarge != null)
            {
                _activate.Click += ActivateOnClick;
                _activate.Visibility = ViewStates.Visible;
            }
            else
            {
                _activate.Visibility = ViewStates.Gone;
            }

            _barcode = view.FindViewById<Button>(Resource.Id.DetailBarcodeButton);

            if (ActivationResult.Barcode)
            {
                _barcode.Click += BarcodeOnClick;
                _barcode.Visibility = ViewStates.Visible;
            }
            else
            {
                _barcode.Visibility = ViewStates.Gone;
            }

            _activationTitle.Text = ActivationResult.ActivationDescription;
            
            _bottomBanner = view.FindViewById<TextView>(Resource.Id.DetailCurrentBottomBanner);
            // The expired banner is the default and is replaced only when ActivationResult.Colour
            // is true: with the pending image under a UAT configuration, otherwise with the
            // activated image.
            var bottomBannerImageResourceId = Resource.Drawable.ticketdetail_expiredbanner;

            if (ActivationResult.Colour)
            {
                if (TinyIoCContainer.Current.Resolve<IConfiguration>().isUAT)
                {
                    bottomBannerImageResourceId = Resource.Drawable.ticketdetail_pendingbanner;
                }
                else
                {
                    bottomBannerImageResourceId = Resource.Drawable.ticketdetail_activatedbanner;
                }
            }

            // The image goes in the left compound slot; the zeros leave top, right and bottom
            // empty.
            _bottomBanner.SetCompoundDrawablesWithIntrinsicBounds(bottomBannerImageResourceId, 0, 0, 0);

            SetupUi();

            return view;
        }

        protected override ViewGroup DetailContainer()
        {
            return _container;
        }

        /// <summary>
        /// The base class reads activation state from the Colour flag, the same flag that picks the
        /// banner image.
        /// </summary>
        protected override bool Activated()
        {
            return ActivationResult.Colour;
        }

        private void SetupUi()
        {
            // Base setup runs first, then the title and the banner both take TitleBackgroundColour
            // so they match.
            base.SetupUi();

            _activationTitle.Text = ActivationResult.ActivationDescription;
            _activationTitle.SetBackgroundColor(TitleBackgroundColour());

            _bottomBanner.SetBackgroundColor(TitleBackgroundColour());
        }

        private void ActivateOnClick(object sender, EventArgs eventArgs)
        {
            OnActivate();
        }

        protected virtual void OnActivate()
        {
            // Copying the delegate to a local before the null check means a subscriber removed
            // between the check and the call cannot cause a null invocation.
            EventHandler handler = Activate;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void BarcodeOnClick(object sender, EventArgs eventArgs)
        {
            OnShowBarcode();
        }

        protected virtual void OnShowBarcode()
        {
            EventHandler handler = ShowBarcode;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
