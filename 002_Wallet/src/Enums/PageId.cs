namespace Wallet.Enums
{
    /// <summary>
    /// Page ids under which config entries are read.
    /// </summary>
    public static class PageId
    {
        public const string LoginPage = "LoginPage";
    }
}
