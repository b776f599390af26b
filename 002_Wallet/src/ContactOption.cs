/*
 * Defines contact options as single-bit flags (1, 2, 4, 8); All ORs them into 15, so options can
 * be combined and tested with bitwise operators.
 */
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet
{
    public struct ContactOption
    {
        public static int Email { get { return 1 << 0;} }
        public static int Mail { get { return 1 << 1;} }
        public static int SMS { get { return 1 << 2;} }
        public static int Call { get { return 1 << 3;} }
        public static int All { get { return Email | Mail | SMS | Call;} }
    }
}
