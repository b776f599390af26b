/*
 * Binds tickets to rows of the TicketListItem layout and styles each row by the ticket's state.
 * GetView reuses or inflates a row, then fills in the stations, the reservation coach and seat,
 * the validity date and time restrictions, the group badge and the terms buttons. The list type
 * given at construction and the ActivationService result choose between two colour schemes, which
 * SetupColours builds once. The terms buttons carry the ticket's terms text in their Tag, and
 * OnInfoClick reads it and shows it in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Models;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Activation;
using Android.Graphics;
using Wallet.Droid.Utilities;

namespace Wallet.Droid.Adapters
{
    public class TicketAdapter : CustomBaseAdapter<Ticket>
    {
        /// <summary>
        /// The list type is fixed for each adapter; together with the activation result it decides
        /// whether rows use the active or the expired colours.
        /// </summary>
        private readonly Ticket.TicketType _type;
        /// <summary>
        /// Kept for the terms dialog, which needs an Activity rather than the application context.
        /// </summary>
        private readonly Activity _activity;
        private ViewHolder _holder;

        /// <summary>
        /// Holds the colours for the station bar, the reservation block and the label text; there
        /// is one instance per state, so GetView only swaps references.
        /// </summary>
        private class ColourScheme
        {
            public Color ReservationColor;
            public Color StationsColor;
            public Color TopTextColor;
            public Color BottomTextColor;
        }

        private ColourScheme _active;
        private ColourScheme _expired;

        public TicketAdapter(
            Activity aContext,
            List<Ticket> aItems,
            Ticket.TicketType aType)
            : base(aContext, aItems)
        {
            _type = aType;
            _activity = aContext;

            SetupColours();
        }

        private void SetupColours()
        {
            // Colours are read from the application context once per adapter, not once per row.
            var res = Android.App.Application.Context.Resources;
            _active = new ColourScheme()
            {
                StationsColor = res.GetColor(Resource.Color.station_bar_active_bg),
                ReservationColor = res.GetColor(Resource.Color.reservation_holder_active),
                TopTextColor = res.GetColor(Resource.Color.bar_text_top_active),
                BottomTextColor = res.GetColor(Resource.Color.reservation_holder_active),
            };
            _expired = new ColourScheme()
            {
                StationsColor = res.GetColor(Resource.Color.station_bar_passive_bg),
                ReservationColor = res.GetColor(Resource.Color.reservation_holder_passive),
                TopTextColor = res.GetColor(Resource.Color.bar_text_top_passive),
                BottomTextColor = res.GetColor(Resource.Color.station_bar_passive_bg),
            };
        }

        /// <summary>
        /// Handles both info buttons. The sender's Tag holds the terms text written in GetView, so
        /// the dialog shows the terms of whichever ticket the row is bound to when it is clicked.
        /// If the Tag can't be read as a string, no dialog opens.
        /// </summary>
        private void OnInfoClick(object sender)
        {
            if (sender is View)
            {
                var tagObject = ((View)sender).Tag;
                string tag = null;
                try
                {
                    tag = (string)tagObject;
                }
                catch (Exception)
                {
                    ;
                }
                if (tag != null)
                {
                    var msg = tag as string;
                    BaseActivity.ShowAlertDialog(_activity, Resource.String.terms_and_conditions, msg, Android.Resource.String.Ok);
                }
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Click handlers are attached only when a row is inflated, so reusing a row never
            // stacks duplicate handlers.
            if (view == null || view.Tag == null)
            {
                view = Inflater.Inflate(Resource.Layout.TicketListItem, parent, false);
                _holder = new ViewHolder(view);
                view.Tag = _holder;
                _holder.InfoButton.Click += (sender, args) => OnInfoClick(sender);
                _holder.InfoButton2.Click += (sender, args) => OnInfoClick(sender);
            }
            else
            {
                _holder = (ViewHolder)view.Tag;
            }
            Ticket ticket = this[position];

            // The terms buttons show only for a single, ungrouped ticket with non-empty terms; a
            // group of 3 hides both.
            _holder.InfoButton.Visibility = ticket.GroupingCount == 1 && !string.IsNullOrEmpty(ticket.TermsAndConditions) ? ViewStates.Visible : ViewStates.Gone;
            _holder.InfoButton2.Visibility = ticket.GroupingCount == 1 && !string.IsNullOrEmpty(ticket.TermsAndConditions) ? ViewStates.Visible : ViewStates.Gone;
            _holder.InfoButton.Tag = ticket.TermsAndConditions;
            _holder.InfoButton2.Tag = ticket.TermsAndConditions;

            // A grouped ticket shows the group's origin and destination; a single ticket shows its
            // own station descriptions.
            if (ticket.GroupingCount > 1)
            {
                _holder.StationFrom.Text = ticket.GroupOrigin.Trim();
                _holder.StationTo.Text = ticket.GroupDestination.Trim();
            }
            else
            {
                _holder.StationFrom.Text = ticket.OrigDesc.Trim();
                _holder.StationTo.Text = ticket.DestDesc.Trim();
            }

            // Takes the first leg that names a coach, looking through all passengers in order;
            // legs with a blank coach are skipped.
            var firstLeg = (ticket.Passengers.SelectMany(p => p.Legs)).FirstOrDefault(l => !string.IsNullOrWhiteSpace(l.Coach));

            // No reservation is shown if no leg names a coach or if that leg is unreserved; a
            // grouped ticket never shows one, even when its leg is reserved.
            bool noReservation = firstLeg == null || !firstLeg.IsReserved || ticket.GroupingCount > 1;
            if (noReservation)
            {
                // The texts are cleared as well as hidden, so a recycled row shows nothing left
                // over from its last ticket.
                _holder.ReservationCoach.Text = string.Empty;
                _holder.ReservationSeat.Text = string.Empty;
                _holder.ReservationHolder.Visibility = ViewStates.Gone;
            }
            else
            {
                _holder.ReservationCoach.Text = firstLeg.Coach;
                _holder.ReservationSeat.Text = firstLeg.Seat;
                _holder.ReservationHolder.Visibility = ViewStates.Visible;
            }

            if (noReservation)
            {
                // Without a reservation the row shows the expiry date as day and short month,
                // under the valid-on label; with one it shows the start date. The label text is
                // set only in this branch.
                _holder.ValidityDay.Text = ticket.ExpiryDate.ToString("dd MMM");
                _holder.LabelValidOn.Text = Android.App.Application.Context.GetString(Resource.String.label_valid_on);
            }
            else
            {
                _holder.ValidityDay.Text = ticket.StartDate.ToString("dd MMM");
            }

            // The restrictions block shows only for a reserved, ungrouped ticket whose first
            // coach-bearing leg is reserved. The bottom frame then gets a WeightSum of 2 to fit
            // the block; otherwise it gets 1.
            if (!ticket.IsReserved || noReservation)
            {
                _holder.ValidityRestrictionsHolder.Visibility = ViewStates.Gone;
                var layout = _holder.BottomFrame as LinearLayout;
                layout.WeightSum = 1;
            }
            else
            {
                var layout = _holder.BottomFrame as LinearLayout;
                layout.WeightSum = 2;

                _holder.ValidityRestrictionsHolder.Visibility = ViewStates.Visible;
                // The restrictions block takes the place of the second terms button, so that
                // button is hidden here even if it was made visible above.
                _holder.InfoButton2.Visibility = ViewStates.Gone;
                if (ticket.IsReserved)
                {
                    // The time is assigned fresh before the suffix is appended, so a reused row
                    // doesn't build up suffixes: a 09:15 mandatory ticket reads "09:15 train
                    // ONLY".
                    _holder.ValidityRestrictions.Text = ticket.TravelDateFrom.ToString("HH:mm");
                }
                if (ticket.IsMandatory)
                {
                    _holder.ValidityRestrictions.Text += " train ONLY";
                }
            }
                        
            // The activation service is resolved from the container for every row; only the Colour
            // flag of its result is used here.
            var result = TinyIoCContainer.Current.Resolve<ActivationService>().Update(ticket);

            // Current and upcoming tickets are always coloured; previous ones only when the activation result
            // sets Colour.
            bool trueColours = _type == Ticket.TicketType.Upcoming || _type == Ticket.TicketType.Current ||
                (_type == Ticket.TicketType.Previous && result.Colour);

            ColourScheme scheme = trueColours ? _active : _expired;

            // Every scheme colour is reapplied on each bind, so a recycled row never keeps the
            // other state's colours.
            _holder.ReservationHolder.SetBackgroundColor(scheme.ReservationColor);
            _holder.StationsHolder.SetBackgroundColor(scheme.StationsColor);
            _holder.LabelCoach.SetTextColor(scheme.TopTextColor);
            _holder.LabelSeat.SetTextColor(scheme.TopTextColor);
            _holder.LabelStationFrom.SetTextColor(scheme.TopTextColor);
            _holder.LabelStationTo.SetTextColor(scheme.TopTextColor);
            _holder.LabelValidOn.SetTextColor(scheme.BottomTextColor);
            _holder.LabelValidity.SetTextColor(scheme.BottomTextColor);

            // A grouped ticket shows a badge with its GroupingCount as text, for example "4".
            if (ticket.GroupingCount > 1)
            {
                _holder.GroupHolder.Visibility = ViewStates.Visible;
                _holder.GroupCount.Text = "" + ticket.GroupingCount;
                if (trueColours)
                {
                    // Clearing the filter undoes any greyscale left from an earlier greyed row
                    // this view showed.
                    _holder.GroupHolder.Background.SetColorFilter(null);
                }
                else
                {
                    // http://stackoverflow.com/questions/12045687/android-image-back-with-black-and-white-dynamically-grayscale-dynamically
                    var matrix = new ColorMatrix();
                    // A saturation of 0 turns the badge background greyscale for rows not in true
                    // colours.
                    matrix.SetSaturation(0);

                    var filter = new ColorMatrixColorFilter(matrix);
                    _holder.GroupHolder.Background.SetColorFilter(filter);
                    _holder.GroupCount.SetTextColor(Android.Graphics.Color.White);
                }
            }
            else
            {
                _holder.GroupHolder.Visibility = ViewStates.Gone;
            }
            return view;
        }

        /// <summary>
        /// Caches every child view of a row once, when the row is inflated, so binding never
        /// searches the view tree; the holder is kept in the row's Tag.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView LabelStationFrom;
            public readonly TextView LabelStationTo;
            public readonly TextView LabelCoach;
            public readonly TextView LabelSeat;
            public readonly TextView LabelValidOn;
            public readonly TextView LabelValidity;

            public readonly TextView StationFrom;
            public readonly TextView StationTo;

            public readonly TextView ReservationCoach;
            public readonly TextView ReservationSeat;

            public readonly TextView ValidityDay;
            public readonly TextView ValidityRestrictions;

            public readonly TextView GroupCount;

            public readonly View ReservationHolder;
            public readonly View StationsHolder;
            public readonly View ValidityRestrictionsHolder;
            public readonly View GroupHolder;
            public readonly View BottomFrame;

            public readonly ImageView InfoButton;
            public readonly ImageView InfoButton2;

            public ViewHolder(View root)
            {
                StationFrom = root.FindViewById<TextView>(Resource.Id.station_from);
                StationTo = root.FindViewById<TextView>(Resource.Id.station_to);
                ReservationCoach = root.FindViewById<TextView>(Resource.Id.reservation_coach);
                ReservationSeat = root.FindViewById<TextView>(Resource.Id.reservation_seat);
                ValidityDay = root.FindViewById<TextView>(Resource.Id.validity_day);
                ValidityRestrictions = root.FindViewById<TextView>(Resource.Id.validity_restrictions);
                ReservationHolder = root.FindViewById(Resource.Id.reservation_holder);
                ValidityRestrictionsHolder = root.FindViewById(Resource.Id.validity_restrictions_holder);
                StationsHolder = root.FindViewById(Resource.Id.station_bar);
                GroupHolder = root.FindViewById(Resource.Id.group_holder);
                LabelStationFrom = root.FindViewById<TextView>(Resource.Id.label_station_from);
                LabelStationTo = root.FindViewById<TextView>(Resource.Id.label_station_to);
                LabelCoach = root.FindViewById<TextView>(Resource.Id.label_coach);
                LabelSeat = root.FindViewById<TextView>(Resource.Id.label_seat);
                LabelValidOn = root.FindViewById<TextView>(Resource.Id.label_valid_on);
                LabelValidity = root.FindViewById<TextView>(Resource.Id.label_validity);
                GroupCount = root.FindViewById<TextView>(Resource.Id.group_count);
                BottomFrame = root.FindViewById<View>(Resource.Id.layout_bottom);
                InfoButton = root.FindViewById<ImageView>(Resource.Id.t_and_c);
                InfoButton2 = root.FindViewById<ImageView>(Resource.Id.t_and_c_invalid);
            }
        }
    }
}
