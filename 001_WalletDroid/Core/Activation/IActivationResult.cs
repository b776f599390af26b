namespace Wallet.Core.Activation
{
	/// <summary>What the app may show and do with a ticket at a given moment.</summary>
	public interface IActivationResult
	{
		/// <summary>The ticket is live: shown in active colours, with colour validation.</summary>
		bool Colour { get; }
		bool Expired { get; }
		bool Used { get; }
		/// <summary>Not yet expired or used.</summary>
		bool Current { get; }
		bool Activatable { get; }
		bool Barcode { get; }
		/// <summary>The departure reminder is no longer needed.</summary>
		bool ClearReminder { get; }
		/// <summary>The ticket needs no tap to activate: it is activated once its time comes.</summary>
		bool AutoActivate { get; }
		string ActivationDescription { get; }
	}
}
