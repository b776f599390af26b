/*
 * Builds a black, rounded tap target for signing in or up with Apple. It copies the height, corner
 * radius and text styling of a default CustomButton, centres a label and pins an Apple icon near
 * the left edge. Taps go to the optional handler. Call SetOrigionalText_SignUp before
 * ApplyTheme_SignUpWithApple, because the stored text is what that theme shows.
 * ApplyTheme_SignUpWithoutApple instead loads a label text by ID and turns the frame grey.
 */
using System;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Utils;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class CustomAppleButton : Frame
    {
        CustomLabel lb;
        /// <summary>
        /// Starts empty, so applying the Apple theme before SetOrigionalText_SignUp leaves the
        /// label blank.
        /// </summary>
        string signUpText = "";

        public CustomAppleButton(string controlID, string pageID, EventHandler signInWithAppleHandler = null)
        {
            // This CustomButton is never shown; it is created only to read its default height,
            // radius, colour and font, so this frame matches the app's other buttons.
            var btn = new CustomButton();

            BackgroundColor = Color.Black;
            HeightRequest = btn.HeightRequest;
            CornerRadius = (float)(btn.CornerRadius);
            IsClippedToBounds = true;
            HasShadow = false;
            Padding = new Thickness(0);

            var contentLayout = new CustomAbsoluteLayout();
            Content = contentLayout;

            lb = new CustomLabel(controlID, pageID)
            {
                TextColor = btn.TextColor,
                FontSize = btn.FontSize,
                FontFamily = btn.FontFamily.DeviceFontFamilyValue(),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.3f),
                VerticalTextAlignment = TextAlignment.Center
            };

            // Proportional position 0.5,0.5 centres the label, and height proportion 1 fills the
            // frame vertically while its width sizes to the text.
            contentLayout.Children.Add(lb, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, 1), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.HeightProportional);

            var iconSignIn = new CachedImage()
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_apple.png"),
                WidthRequest = 32,
                HeightRequest = 30,
            };

            // X is an absolute 10 units from the left edge, while only Y is proportional, so the
            // icon stays vertically centred.
            contentLayout.Children.Add(iconSignIn, new Rectangle(10, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.YProportional);

            var tap = new TapGestureRecognizer();
            // Adding a null handler to an event adds nothing, so without signInWithAppleHandler a
            // tap does nothing.
            tap.Tapped += signInWithAppleHandler;
            GestureRecognizers.Add(tap);

            // Copies the label's visibility once at construction; later changes to the label are
            // not followed.
            IsVisible = lb.IsVisible;
        }

        void SetButtonText(string text)
        {
            lb.Text = text;
        }

        void ChangeBgColorToBlack()
        {
            BackgroundColor = Color.Black;
        }

        void ChangeBgColorGrey()
        {
            BackgroundColor = Color.Gray;
        }

        public void SetOrigionalText_SignUp(string text)
        {
            signUpText = text;
        }

        public void ApplyTheme_SignUpWithApple()
        {
            SetButtonText(signUpText);
            ChangeBgColorToBlack();
        }

        public void ApplyTheme_SignUpWithoutApple()
        {
            // A throwaway label is built only to read the Text it resolves for this control and
            // page ID.
            var texts = new CustomLabel("SignUpWithoutAppleLabel", "SignupPage");
            SetButtonText(texts.Text);
            ChangeBgColorGrey();
        }
    }
}
