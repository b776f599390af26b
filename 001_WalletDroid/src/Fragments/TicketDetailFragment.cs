/*
 * Hosts the full ticket detail screen: the top part shows origin, destination and any seat
 * reservation, coloured by whether the ticket is current, while a child container switches between
 * a body fragment and a barcode fragment. The body's ShowBarcode event and the barcode's
 * ShowInformation event each swap in the other child, and the body's Activate event opens a
 * confirmation dialog. Confirming activates the ticket, recomputes ActivationResult and then shows
 * the barcode, so children built afterwards see the new result.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Wallet.Core.Activation;
using Wallet.Core.Models;
using Wallet.Core.Utilities;
using Java.Lang;
using TinyIoC;
using Exception = System.Exception;

namespace Wallet.Droid.Fragments
{
    public class TicketDetailFragment : BaseTicketDetailFragment
    {
        public const string Name = "TicketDetailFragment";

        private TextView _stationFrom;
        private TextView _stationTo;
        
        private TextView _reservationCoach;
        
        private TextView _reservationSeat;

        private View _view;

        private View _includedValidityHolder;
        private View _reservationHolder;

        /// <summary>
        /// Both properties are set in the initializer so they exist before OnCreate builds the
        /// child body fragment.
        /// </summary>
        public static TicketDetailFragment NewInstance(Ticket aTicket, IActivationResult aActivationResult)
        {
            return new TicketDetailFragment {Ticket = aTicket, ActivationResult = aActivationResult};
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = inflater.Inflate(Resource.Layout.Ticket_Detail, container, false);

            _stationFrom = _view.FindViewById<TextView>(Resource.Id.DetailStationFrom);
            _stationTo = _view.FindViewById<TextView>(Resource.Id.DetailStationTo);

            _reservationCoach = _view.FindViewById<TextView>(Resource.Id.DetailReservationCoach);
            _reservationSeat = _view.FindViewById<TextView>(Resource.Id.DetailReservationSeat);
                        
            _reservationHolder = _view.FindViewById(Resource.Id.DetailReservationBanner);
            _includedValidityHolder = _view.FindViewById(Resource.Id.DetailIncludedValidityBanner);
            // The included validity banner and its end-date view are hidden here, although SetupUi
            // still colours their prefixes.
            _includedValidityHolder.Visibility = ViewStates.Gone;

            View includedValidityTill = _view.FindViewById(Resource.Id.ViewIncludedValidityTill);
            includedValidityTill.Visibility = ViewStates.Gone;

            SetupUi();

            return _view;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The body child is created in OnCreate, which comes before OnCreateView in the
            // fragment lifecycle, and is placed into DetailBody through the child fragment
            // manager.
            SetupBodyFragment();
        }

        protected void SetupUi()
        {
            // Trim is called directly, so both station descriptions must be non-null.
            _stationFrom.Text = Ticket.OrigDesc.Trim();
            _stationTo.Text = Ticket.DestDesc.Trim();

            // Takes the first leg, across passengers in order, whose coach is not blank; e.g. legs
            // [coach ""] and [coach "C", seat "12"] yield the second leg, which shows C and 12
            // only if it is reserved.
            var leg = Ticket.Passengers.SelectMany(p => p.Legs).FirstOrDefault(l => !string.IsNullOrWhiteSpace(l.Coach));
            // No coach anywhere, or an unreserved leg, clears both texts and collapses the
            // reservation banner.
            if (leg == null || !leg.IsReserved)
            {
                _reservationCoach.Text = string.Empty;
                _reservationSeat.Text = string.Empty;

                _reservationHolder.Visibility = ViewStates.Gone;
            }
            else
            {
                _reservationCoach.Text = leg.Coach;
                _reservationSeat.Text = leg.Seat;

                _reservationHolder.Visibility = ViewStates.Visible;
            }

            var stationFromPrefix = _view.FindViewById<TextView>(Resource.Id.DetailStationPrefixFrom);
            var stationToPrefix = _view.FindViewById<TextView>(Resource.Id.DetailStationPrefixTo);
            var reservationCoachPrefix = _view.FindViewById<TextView>(Resource.Id.DetailReservationCoachPrefix);
            var reservationSeatPrefix = _view.FindViewById<TextView>(Resource.Id.DetailReservationSeatPrefix);
            var includedValidityPrefix = _view.FindViewById<TextView>(Resource.Id.DetailIncludedValidityPrefix);
            var includedValidityToPrefix = _view.FindViewById<TextView>(Resource.Id.DetailIncludedValidityToPrefix);
            // Same view id as _reservationHolder, so this colours the banner that the reservation
            // check above shows or hides.
            var reservationBanner = _view.FindViewById(Resource.Id.DetailReservationBanner);
            var stationHolder = _view.FindViewById(Resource.Id.DetailStationHolder);

            Color fromToColor;
            Color titleColor;
            Color reservationColor;
            Color contentColor;
            
            // A current ticket uses mint, white, violet and white for station holder, reservation
            // banner, prefixes and validity prefixes; otherwise red, white, dark purple and red.
            if (ActivationResult.Current)
            {
                fromToColor = Application.Context.Resources.GetColor(Resource.Color.app_mint);
                titleColor = Application.Context.Resources.GetColor(Resource.Color.app_white);
                reservationColor = Application.Context.Resources.GetColor(Resource.Color.standard_violet);
                contentColor = Application.Context.Resources.GetColor(Resource.Color.app_white);
            }
            else
            {
                fromToColor = Application.Context.Resources.GetColor(Resource.Color.standard_red);
                titleColor = Application.Context.Resources.GetColor(Resource.Color.standard_white);
                reservationColor = Application.Context.Resources.GetColor(Resource.Color.standard_darkpurple);
                contentColor = Application.Context.Resources.GetColor(Resource.Color.standard_red);
            }

            reservationBanner.SetBackgroundColor(titleColor);
            stationHolder.SetBackgroundColor(fromToColor);

            reservationCoachPrefix.SetTextColor(reservationColor);
            reservationSeatPrefix.SetTextColor(reservationColor);

            stationFromPrefix.SetTextColor(reservationColor);
            stationToPrefix.SetTextColor(reservationColor);

            includedValidityPrefix.SetTextColor(contentColor);
            includedValidityToPrefix.SetTextColor(contentColor);
        }

        private void SetupBodyFragment()
        {
            // Each call builds a new body fragment from the current ActivationResult, so coming
            // back from the barcode view reflects any activation made in between.
            var bodyFragment = new TicketDetailBodyFragment {Ticket = Ticket, ActivationResult = ActivationResult};
            bodyFragment.ShowBarcode += (sender, args) => SetupBarcodeState();
            bodyFragment.Activate += (sender, args) => StartActivationFlow();

            // Replace removes whatever child is in DetailBody, so the body and barcode fragments
            // take turns in one container.
            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.DetailBody, bodyFragment).Commit();
        }

        private void StartActivationFlow()
        {
            var builder = new AlertDialog.Builder(Activity);
            var messageFormat = Activity.GetString(Resource.String.dialog_activateTicketMessage);
            // The activation prompt gets the current local time as its format argument.
            var message = System.String.Format(messageFormat, DateTime.Now);
            builder.SetMessage(message);
            builder.SetTitle(Resource.String.dialog_activateTicketTitle);
            // Cancel does nothing and leaves the body fragment in place.
            builder.SetNegativeButton(Android.Resource.String.Cancel, (sender, args) => { });
            builder.SetPositiveButton(
                Android.Resource.String.Ok, (sender, args) =>
                {
                    // Order matters: the ticket is activated and stored before
                    // ActivationService.Update recomputes the result, and SetupBarcodeState reads
                    // ActivationResult when it builds its fragment, so it runs last.
                    TicketStateManager.Instance.ActivateStoreAndFireNotification(Ticket);

                    ActivationResult = TinyIoCContainer.Current.Resolve<ActivationService>().Update(Ticket);
                    RalraRaWalletApplication.HandleActivation(Ticket);                   
                    SetupBarcodeState();
                });
            builder.Show();
        }

        private void SetupBarcodeState()
        {
            var barcodeFragment = new TicketDetailBarcodeFragment {Ticket = Ticket, ActivationResult = ActivationResult};
            // Going back from the barcode rebuilds the body instead of reusing the earlier
            // instance.
            barcodeFragment.ShowInformation += (sender, args) => SetupBodyFragment();

            ChildFragmentManager.BeginTransaction().Replace(Resource.Id.DetailBody, barcodeFragment).Commit();
        }
    }
}
