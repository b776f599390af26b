namespace Wallet
{
    /// <summary>
    /// Look of the spin button of the lucky wheel; the game config gives it as a number.
    /// </summary>
    public enum SpinButtonStyle
    {
        SOLID,
        OUTLINE,
        SOLID_WITH_CURVE,
        OUTLINE_WITH_CURVE
    }
}
