/*
 * Names the two faces a flip view can show.
 */
namespace Wallet.Views.Custom
{
    public enum FlipState
    {
        /// <summary>
        /// As the first member, Front equals zero and is default(FlipState).
        /// </summary>
        Front,
        Back
    }
}
