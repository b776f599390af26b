using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using Wallet.Core.Models;
using Wallet.Droid.Fragments;
using Wallet.Droid.Interfaces;

namespace Wallet.Droid
{
    /// <summary>
    /// Ticket list home: shows the tickets of GetMainTicketList in a TicketListFragment; a tapped ticket opens
    /// its detail screen. Subclasses change the ticket source and type.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/TransparentTheme", LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : BaseActivity, ITicketListAdapterObserver
    {
        protected List<Ticket> Tickets;

        /// <summary>
        /// Set from the "GroupId" extra; null when the screen shows no group.
        /// </summary>
        protected string _groupId;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The wallet is reached only after login, so ticket monitoring for the stored email starts here.
            RalraRaWalletApplication.CheckMonitorEmailStarted();

            _groupId = Intent.GetStringExtra("GroupId");
            Tickets = GetMainTicketList();

            var fragment = TicketListFragment.NewInstance(Tickets, TicketType(), true, _groupId);
            fragment.TicketClick += (sender, args) => TicketClick(args.Ticket);
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.main_content, fragment, TicketListFragment.Name).Commit();
        }

        protected virtual List<Ticket> GetMainTicketList()
        {
            return TicketRepository.GetCurrentTickets();
        }

        protected virtual Ticket.TicketType TicketType()
        {
            return Ticket.TicketType.Current;
        }

        public void TicketClick(Ticket aTicket)
        {
            var ticketDetail = new Intent(this, typeof(TicketDetailActivity));
            ticketDetail.PutExtra(TicketDetailActivity.TicketIssuerReference, aTicket.IssuerRef);
            ticketDetail.PutExtra(TicketDetailActivity.TicketValid, (int)TicketType());
            ticketDetail.PutExtra(TicketDetailActivity.TicketDirection, aTicket.Direction);
            ticketDetail.PutExtra(TicketDetailActivity.TicketOrigin, aTicket.OrigDesc);
            StartActivity(ticketDetail);
        }
    }
}
