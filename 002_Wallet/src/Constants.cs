/*
 * Shared game timing values, kept as static read-only floats of 2 and 1.
 */
using CocosSharp;

namespace Wallet
{
    public class Constants
    {
        public static readonly float TIME_FINISH_EFFECT = 2;
        public static readonly float TIME_RESULT = 1f;

        public Constants()
        {

        }
    }
}
