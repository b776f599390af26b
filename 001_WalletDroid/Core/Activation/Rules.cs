using System;
using Wallet.Core.Models;

namespace Wallet.Core.Activation
{
	/// <summary>Not activated, and its activation time has not come yet.</summary>
	public class PreActivatedRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return !ticket.IsActivated && now < ticket.ActivationFrom;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Current = true;
			result.ActivationDescription = string.Format("Activate from {0:ddd dd MMM HH:mm}", ticket.ActivationFrom);
		}
	}

	/// <summary>A train-only ticket within its time: it is valid without a tap, so it activates itself.</summary>
	public class AutoActivatableRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return !ticket.IsActivated && ticket.IsMandatory && now >= ticket.ActivationFrom && now < ticket.ValidUntil;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Current = true;
			result.AutoActivate = true;
			result.Colour = true;
			result.Barcode = true;
			result.ClearReminder = true;
			result.ActivationDescription = string.Format("Valid on the {0:HH:mm} train", ticket.TravelDateFrom);
		}
	}

	/// <summary>Not activated, within its time: the member may activate it.</summary>
	public class ActivatableRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return !ticket.IsActivated && !ticket.IsMandatory && now >= ticket.ActivationFrom && now < ticket.ValidUntil;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Current = true;
			result.Activatable = true;
			result.ActivationDescription = "Activate before boarding";
		}
	}

	/// <summary>Activated and still valid: the barcode and validation colours are shown.</summary>
	public class ActivatedRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return ticket.IsActivated && now < ticket.ValidUntil;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Current = true;
			result.Colour = true;
			result.Barcode = true;
			result.ClearReminder = true;
			result.ActivationDescription = string.Format("Activated {0:ddd dd MMM HH:mm}", ticket.ActivatedDate ?? now);
		}
	}

	/// <summary>Activated, and its validity has ended.</summary>
	public class UsedRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return ticket.IsActivated && now >= ticket.ValidUntil;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Used = true;
			result.ClearReminder = true;
			result.ActivationDescription = "Used";
		}
	}

	/// <summary>Never activated, and its validity has ended.</summary>
	public class ExpiredRule : IActivationRule
	{
		public bool Matches(Ticket ticket, DateTime now)
		{
			return !ticket.IsActivated && now >= ticket.ValidUntil;
		}

		public void Apply(Ticket ticket, DateTime now, ActivationResult result)
		{
			result.Expired = true;
			result.ClearReminder = true;
			result.ActivationDescription = "Expired";
		}
	}
}
