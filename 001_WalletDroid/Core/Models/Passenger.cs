/*
 * A ticket's passenger, adult or child; Legs starts as an empty list.
 */
using System.Collections.Generic;

namespace Wallet.Core.Models
{
	public class Passenger
	{
		public enum Type
		{
			Adult,
			Child
		}

		public Type AdultChild { get; set; }
		public List<Leg> Legs { get; set; } = new List<Leg>();
	}
}
