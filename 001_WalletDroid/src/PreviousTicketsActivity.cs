/*
 * Shows the previous tickets on MainActivity's screen by overriding its two hooks: the list comes
 * from GetPreviousTickets, and the ticket type is Previous. SingleTop launch mode reuses an
 * instance already on top of the stack instead of stacking another.
 */
namespace Wallet.Droid
{

    using Wallet.Core.Interfaces;
    using Wallet.Core.Models;
    using Wallet.Droid.Interfaces;

    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Widget;
    using Android.Webkit;

    [Activity(Label = "@string/menu_previous_tickets", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/TransparentTheme", LaunchMode = LaunchMode.SingleTop)]
    public class PreviousTicketsActivity : MainActivity, ITicketListAdapterObserver
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override System.Collections.Generic.List<Ticket> GetMainTicketList()
        {
            return TicketRepository.GetPreviousTickets();
        }

        protected override Ticket.TicketType TicketType()
        {
            return Ticket.TicketType.Previous;
        }
    }
}
