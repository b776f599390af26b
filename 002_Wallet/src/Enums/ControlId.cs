/*
 * Constant string keys that name the landing page's controls in config entries. Each value is
 * spelled exactly like its constant's name, underscores included.
 */
namespace Wallet.Enums
{
    /// <summary>
    /// Control ids of the landing page, as its config entries name them.
    /// </summary>
    public static class ControlId
    {
        /// <summary>
        /// The string value, not the constant's name, has to match the config entry, so editing a
        /// value changes which entry is found.
        /// </summary>
        public const string Header = "Header";
        public const string Margin = "Margin";
        public const string BoardingPageContainer = "BoardingPageContainer";
        public const string Login_Layout = "Login_Layout";
        public const string LogoImg = "LogoImg";
        public const string SignInButton = "SignInButton";
        public const string SignInWithAppleButton = "SignInWithAppleButton";
        public const string SignUpButton = "SignUpButton";
        public const string LogInWithExistingAccountButton = "LogInWithExistingAccountButton";
        public const string WelcomeMessage_Content = "WelcomeMessage_Content";
        public const string WelcomeMessage_FontSize = "WelcomeMessage_FontSize";
        public const string WelcomeMessage_MarginTop = "WelcomeMessage_MarginTop";
        public const string WelcomeMessage_MarginBottom = "WelcomeMessage_MarginBottom";
    }
}
