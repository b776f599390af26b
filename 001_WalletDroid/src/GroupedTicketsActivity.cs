/*
 * Shows the tickets of one group by reusing MainActivity and replacing only the ticket source, the
 * ticket type and the title. TicketListFragment starts it with Type and GroupId extras when a
 * multi-ticket group is tapped.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Droid.Adapters;
using Wallet.Droid.Interfaces;
using Wallet.Droid.Utilities;
using Wallet.Droid.Views;
using SQLite.Net.Platform.XamarinAndroid;
using System.Linq;
using Wallet.Core;
using System.Collections.Generic;
using Wallet.Core.Services;
using Wallet.Core.Notifications;
using Wallet.Droid.Services;

namespace Wallet.Droid {
    [Activity(Label = "", Theme = "@style/TransparentTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class GroupedTicketsActivity : MainActivity, ITicketListAdapterObserver {
        public const string Type = "Type";

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            // The title gives the number of tickets in the group, using the same string as the
            // grouped list's count line.
            ActionBar.Title = string.Format(GetString(Resource.String.ticketList_viewing), Tickets.Count);
        }

        protected override List<Ticket> GetMainTicketList() {
            // The group lookup takes the place of the main ticket list.
            return TicketRepository.GetTicketsByGroupId(_groupId);
        }

        protected override Ticket.TicketType TicketType() {
            // A missing Type extra reads as 0 and is cast to Ticket.TicketType.
            return (Ticket.TicketType)Intent.GetIntExtra(Type, 0);
        }
    }
}
