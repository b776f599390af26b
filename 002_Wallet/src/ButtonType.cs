namespace Wallet
{
    /// <summary>
    /// What a touch on the lucky wheel layer hit.
    /// </summary>
    public enum ButtonType
    {
        BUTTON_SPIN,
        BUTTON_HELP,
        BUTTON_DEFAULT
    }
}
