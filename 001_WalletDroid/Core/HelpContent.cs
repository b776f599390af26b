using System.Collections.Generic;

namespace Wallet.Core
{
	/// <summary>The help articles: titles, and in the same order the page of each (an address or a bundled asset).</summary>
	public static class HelpContent
	{
		public static class HelpArticles
		{
			public static readonly IList<string> Title = new List<string>
			{
				"Your tickets",
				"Activating a ticket",
				"Showing your ticket to staff",
				"Delay Repay",
				"PIN and device name"
			};

			public static readonly IList<string> Body = new List<string>
			{
				"help/tickets.html",
				"help/activating.html",
				"help/showing.html",
				"help/delayrepay.html",
				"help/pin.html"
			};
		}
	}
}
