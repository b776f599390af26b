/*
 * Names the two axes a rotation can run along.
 */
namespace Wallet.Views.Custom
{
    public enum RotationDirection
    {
        /// <summary>
        /// Horizontal is zero and thus the enum's default value.
        /// </summary>
        Horizontal,
        Vertical
    }
}
