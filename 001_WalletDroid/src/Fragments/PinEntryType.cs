namespace Wallet.Droid.Fragments
{
    /// <summary>
    /// The step of a PIN flow, as callers pass it in the "fragmentType" argument; the values are those of
    /// PinEntryFragment.PinEntryFragmentType.
    /// </summary>
    public enum PinEntryType
    {
        Challenge = (int)PinEntryFragment.PinEntryFragmentType.Challenge,
        Set = (int)PinEntryFragment.PinEntryFragmentType.Set,
        Change = (int)PinEntryFragment.PinEntryFragmentType.Change,
        Confirm = (int)PinEntryFragment.PinEntryFragmentType.Confirm
    }
}
