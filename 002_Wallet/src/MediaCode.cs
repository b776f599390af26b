/*
 * Named string values for media codes, the kind the login bodies carry as mediaCode.
 */
namespace Wallet
{
    public struct MediaCode
    {
        public static string Android = "Android";
        public static string iPhone = "IPhone";
        public static string Apple ="Apple";
        public static string Facebook = "Facebook";
    }
}
