namespace Wallet.Helpers.Analytics
{
    /// <summary>
    /// Page names, grouped by flow; ToString() of a member gives the page id.
    /// </summary>
    public static class Pages
    {
        public enum Login
        {
            LoginPage
        }

        public enum SignUpwizard
        {
            SignUpWizardPage
        }
    }
}
