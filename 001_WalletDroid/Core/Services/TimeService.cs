/*
 * Reports the device's local time, read afresh on every access.
 */
using System;
using Wallet.Core.Interfaces;

namespace Wallet.Core.Services
{
	public class TimeService : ITimeService
	{
		public DateTime Now
		{
			get { return DateTime.Now; }
		}
	}
}
