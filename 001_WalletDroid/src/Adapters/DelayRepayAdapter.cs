/*
 * Binds delay-repay tickets to rows of the TicketListItemDelayRepay layout. GetView reuses a
 * recycled row when its Tag holds a ViewHolder; otherwise it inflates a row and caches the row's
 * child views in a new holder. Populate then writes the ticket's stations, travel date and time,
 * and price into that holder, and sets whether the time row shows.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Models;

namespace Wallet.Droid.Adapters
{
    public class DelayRepayAdapter : CustomBaseAdapter<Ticket>
    {
        /// <summary>
        /// Refers to the holder of the row bound most recently; each GetView call overwrites it
        /// before use.
        /// </summary>
        private ViewHolder _holder;

        public DelayRepayAdapter(
            Activity aContext,
            List<Ticket> aItems)
            : base(aContext, aItems)
        {
            ;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // A row without a holder in its Tag is treated like no row at all and is inflated
            // afresh rather than cast.
            if (view == null || view.Tag == null)
            {
                view = Inflater.Inflate(Resource.Layout.TicketListItemDelayRepay, parent, false);
                _holder = new ViewHolder(view);
                view.Tag = _holder;
            }
            else
            {
                _holder = (ViewHolder)view.Tag;
            }
            Ticket ticket = this[position];
            Populate(_holder, ticket);
            return view;
        }

        private void Populate(ViewHolder holder, Ticket aTicket)
        {
            holder.StationFrom.Text = aTicket.GroupOrigin.Trim();
            holder.StationTo.Text = aTicket.GroupDestination.Trim();

            holder.TicketDate.Text = aTicket.TravelDateFrom.ToString("d");
            holder.TicketTime.Text = aTicket.TravelDateFrom.ToString("HH:mm");

            // Value is read as hundredths, so "1250" gives 12.5, shown in the current culture's
            // currency format; a non-numeric Value makes double.Parse throw.
            double price = double.Parse(aTicket.Value) / 100.0;
            holder.TicketPrice.Text = price.ToString("C");

            // Open tickets hide the time row with Invisible, which keeps its space in the layout,
            // unlike Gone.
            holder.TimeHolder.Visibility = aTicket.IsOpen ? ViewStates.Invisible : ViewStates.Visible;

        }

        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView StationFrom;
            public readonly TextView StationTo;
            public readonly TextView TicketDate;
            public readonly TextView TicketTime;
            public readonly TextView TicketPrice;
            public readonly View TimeHolder;

            public ViewHolder(View root)
            {
                StationFrom = root.FindViewById<TextView>(Resource.Id.station_from);
                StationTo = root.FindViewById<TextView>(Resource.Id.station_to);
                TicketDate = root.FindViewById<TextView>(Resource.Id.validity_day);
                TicketTime = root.FindViewById<TextView>(Resource.Id.claim_by_time);
                TicketPrice = root.FindViewById<TextView>(Resource.Id.ticket_price);
                TimeHolder = root.FindViewById<View>(Resource.Id.claim_by_holder);
            }
        }
    }
}
