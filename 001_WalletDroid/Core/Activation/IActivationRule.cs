using System;
using Wallet.Core.Models;

namespace Wallet.Core.Activation
{
	/// <summary>One state of a ticket's life; the rules of a ticket's states do not overlap.</summary>
	public interface IActivationRule
	{
		bool Matches(Ticket ticket, DateTime now);

		void Apply(Ticket ticket, DateTime now, ActivationResult result);
	}
}
