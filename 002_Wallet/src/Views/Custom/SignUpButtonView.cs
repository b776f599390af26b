/*
 * Stacks a sign-up button above a Facebook sign-up button that starts hidden, wiring each to an
 * optional click handler.
 */
using System;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class SignUpButtonView : CustomStackLayout
    {
        public CustomButton SignUpFbButton { get; set; }
        public CustomButton SignUpButton { get; set; }

        public SignUpButtonView(string pageId, EventHandler signUpEventHandler = null, EventHandler signUpFBEventHandler = null, string id = null) : base(id, pageId)
        {
            SignUpButton = new CustomButton("SignUp_SignUpWOFacebookButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 30, 0, 10)
            };
            // Hidden until a caller sets IsVisible.
            SignUpFbButton = new CustomButton("SignupWFbButton", pageId)
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 30, 0, 10)
            };
            // Handlers are attached only when supplied; callers can subscribe later through the
            // public button properties.
            if (signUpEventHandler != null) SignUpButton.Clicked += signUpEventHandler;
            if (signUpFBEventHandler != null) SignUpFbButton.Clicked += signUpFBEventHandler;
            HorizontalOptions = LayoutOptions.Fill;
            Spacing = 0;
            Margin = 0;
            this.Children.Add(SignUpButton);
            this.Children.Add(SignUpFbButton);
        }
    }
}
