/*
 * The clock that the activation service, ticket repository and seed service read for now.
 */
using System;

namespace Wallet.Core.Interfaces
{
	public interface ITimeService
	{
		DateTime Now { get; }
	}
}
