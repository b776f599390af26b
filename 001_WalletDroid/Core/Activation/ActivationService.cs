using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Activation
{
	/// <summary>Decides a ticket's state now through the first of the registered rules that matches it.</summary>
	public class ActivationService : IActivationService
	{
		private readonly List<IActivationRule> _rules;
		private readonly ITimeService _time;

		public ActivationService(IEnumerable<IActivationRule> rules, ITimeService time)
		{
			_rules = rules.ToList();
			_time = time;
		}

		public IActivationResult Update(Ticket ticket)
		{
			var now = _time.Now;
			var result = new ActivationResult();
			var rule = _rules.FirstOrDefault(r => r.Matches(ticket, now));
			if (rule != null)
			{
				rule.Apply(ticket, now, result);
			}
			return result;
		}
	}
}
