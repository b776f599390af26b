/*
 * Wraps a single Apple sign-in button in an absolute layout that centres it at full width, with 10
 * units above and below. The text and tap handler go to the button, and its theme is applied after
 * it is added.
 */
using Wallet.Helpers;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
	public class SignInWithAppleView: CustomAbsoluteLayout
    {
        public CustomAppleButton SignInWithAppleBtn { get; set; }

        public SignInWithAppleView(string text, string pageId, System.EventHandler signInWithAppleHandler = null, string id = null) : base(id, pageId)
        {
            SignInWithAppleBtn = new CustomAppleButton(id, pageId, signInWithAppleHandler);
            SignInWithAppleBtn.SetOrigionalText_SignUp(text);
            this.Children.Add(SignInWithAppleBtn, new Rectangle(0.5, 0.5, 1, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.All);
            this.Margin = new Thickness(0, 10, 0, 10);
            SignInWithAppleBtn.ApplyTheme_SignUpWithApple();
        }
    }
}
