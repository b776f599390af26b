/*
 * Shows the delay repay screen and places the host activity's list of previous tickets in its
 * container. The list is placed on creation and replaced again on every resume with whatever the
 * host returns. The hosting activity must implement IDelayRepayHost, or a ClassCastException is
 * thrown.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Java.Lang;
using Wallet.Droid.Interfaces;

namespace Wallet.Droid.Fragments
{
	public class DelayRepayFragment : Fragment
	{
		private TicketListFragment _previousJournies;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View v = inflater.Inflate (Resource.Layout.delay_repay_view, container, false);
			SetupPreviousJourneys ();
			return v;
		}

		void SetupPreviousJourneys ()
		{
			var host = Activity as IDelayRepayHost;
			if (host == null)
				throw new ClassCastException ("Activity backing this fragment must implement IDelayRepayHost");

			_previousJournies = host.GetPreviousTickets ();
			ChildFragmentManager.BeginTransaction()
				.Replace (Resource.Id.previous_tickets_container, _previousJournies, "prev")
				.Commit ();
		}

		public override void OnResume ()
		{
			base.OnResume ();
			SetupPreviousJourneys ();
		}
	}
}
