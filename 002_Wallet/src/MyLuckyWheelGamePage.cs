/*
 * Page that hosts a CocosSharp lucky wheel game and shows a modal result dialog over it. The
 * constructor stacks the game view between two bars and puts the stack in an AbsoluteLayout that
 * fills the page. When the platform view is created, LoadGame sets content search paths and starts
 * a scene holding a LuckyWheelGameLayer. ShowDialogSuccess and ShowDialogFailed each build a new
 * overlay on the main thread, fill in its title, message and icon, and the overlay's OK button
 * removes it. OnAppearing and OnDisappearing resume and pause the game as the page shows and
 * hides.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Xamarin.Forms;
using AbsoluteLayout = Xamarin.Forms.AbsoluteLayout;

namespace Wallet
{
    public class MyLuckyWheelGamePage : ContentPage
    {
        AbsoluteLayout containerLayout = new AbsoluteLayout();
        /// <summary>
        /// Replaced by each createTemplateDialogOK call, so it always refers to the most recently
        /// built overlay, which is the one the OK handler removes.
        /// </summary>
        StackLayout popupLayout = new StackLayout();

        CocosSharpView gameView;
        Image imgDialogIcon;
        Label titleDialog;
        Label messageDialog;
        public MyLuckyWheelGamePage()
        {
            gameView = new CocosSharpView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                DesignResolution = new Size(640, 960),
            };
            // The game scene is built only after the native view exists, so LoadGame is hooked
            // here rather than called from the constructor.
            gameView.ViewCreated = LoadGame;
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            // The stack is vertical, so these two 60-unit blue bars sit above and below the game
            // view, which takes the remaining height.
            var boxViewLeft = new BoxView { BackgroundColor = Color.Blue, HeightRequest = 60 };
            layout.Children.Add(boxViewLeft);
            layout.Children.Add(gameView);
            BoxView boxViewRight = new BoxView { BackgroundColor = Color.Blue, HeightRequest = 60 };
            layout.Children.Add(boxViewRight);
            // Proportional bounds (0,0,1,1) with AbsoluteLayoutFlags.All make the stack cover the
            // whole container, leaving room for overlays added later on top.
            containerLayout.Children.Add(layout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            Content = containerLayout;
        }

        /// <summary>
        /// Builds a new dialog overlay on every call and adds it to containerLayout after the game
        /// stack, so it draws on top. It also reassigns imgDialogIcon, titleDialog and
        /// messageDialog, which the Show methods set right after.
        /// </summary>
        private void createTemplateDialogOK()
        {
            // A full-page layer whose colour comes from an ARGB hex with partial alpha, so the
            // game stays faintly visible behind the dialog; it starts hidden until a Show method
            // makes it visible.
            popupLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.FromHex("b0000000"),
                IsVisible = false
            };
            containerLayout.Children.Add(popupLayout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            StackLayout dialogLayout = new StackLayout()
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                MinimumHeightRequest = 200,
                WidthRequest = 300
            };
            popupLayout.Children.Add(dialogLayout);
            imgDialogIcon = new Image()
            {
                Source = "",
                HeightRequest = 80,
                WidthRequest = 80,
                Margin = new Thickness(0, 15, 0, 5),
            };
            dialogLayout.Children.Add(imgDialogIcon);
            titleDialog = new Label()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.Blue,
                Text = "Congratulation",
                FontSize = 26,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(10,0,10,0)
            };
            dialogLayout.Children.Add(titleDialog);
            messageDialog = new Label()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Blue,
                Text = "You won a voucher 25% OFF discount in all the store.",
                FontSize = 18,
                Margin = new Thickness(10,10,10,10)
            };
            dialogLayout.Children.Add(messageDialog);
            var cmdButton = new Button()
            {
                Text = "OK",
                HeightRequest = 50,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Blue,
                Margin = new Thickness(10,10,10,10),
                FontSize = 26,
                FontAttributes = FontAttributes.Bold
            };
            // The only way the overlay is dismissed.
            cmdButton.Clicked += MessageOKButton_Clicked;
            dialogLayout.Children.Add(cmdButton);
        }

        public void ShowDialogFailed(string message)
        {
            // UI elements may only be built and changed on the main thread, so all work is posted
            // there and callers can invoke this from any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    createTemplateDialogOK();
                    popupLayout.IsVisible = true;
                    // Caps the message at 300 characters plus " ...": a 350-character message
                    // becomes 304 characters, while one of exactly 300 is kept as is.
                    if (message.Length > 300)
                    {
                        message = message.Substring(0, 300) + " ...";
                    }
                    messageDialog.Text = message;
                    titleDialog.Text = "Failed";
                    imgDialogIcon.Source = "https://image.ibb.co/cvjkXU/pop_icon_2.png";
                }
                catch (Exception e)
                {
                    // Failures, including a null message reaching message.Length, are reported
                    // through the app's exception report instead of being thrown to the UI thread.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();
                }

            });
        }

        public void ShowDialogSuccess(string message)
        {
            // Same flow as ShowDialogFailed; only the title text and icon image differ.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    createTemplateDialogOK();
                    popupLayout.IsVisible = true;
                    if (message.Length > 300)
                    {
                        message = message.Substring(0, 300) + " ...";
                    }
                    messageDialog.Text = message;
                    titleDialog.Text = "Congratulation";
                    imgDialogIcon.Source ="https://image.ibb.co/nL9cwp/pop_icon_1.png";
                }
                catch (Exception e)
                {
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();
                }
            });
        }

        /// <summary>
        /// Removes only the overlay that popupLayout currently refers to.
        /// </summary>
        void MessageOKButton_Clicked(object sender, EventArgs e)
        {
            containerLayout.Children.Remove(popupLayout);
        }

        private Button CreatePopupButton(string text)
        {
            return new Button()
            {
                Text = text,
                MinimumWidthRequest = 80,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Blue,
            };
        }

        /// <summary>
        /// Unpauses the game each time the page comes back into view; the null check guards against
        /// the game view not having been assigned.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (gameView != null)
            {
                gameView.Paused = false;
            }
        }
        /// <summary>
        /// Pauses the game before the base handler runs, so the game stops as soon as the page
        /// starts hiding.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (gameView != null)
            {
                gameView.Paused = true;
            }
            base.OnDisappearing();
        }

        void LoadGame(object sender, EventArgs e)
        {
            // Uses the sender rather than the field; if the sender is not a CCGameView, no scene
            // is loaded.
            var gameView = sender as CCGameView;

            if (gameView != null)
            {

                var contentSearchPaths = new List<string>() { "Fonts", "Sounds" };

                // With NoBorder, the 640x960 design resolution is scaled to fill the view with its
                // aspect ratio kept, and any overflow is cropped.
                gameView.ResolutionPolicy = CCViewResolutionPolicy.NoBorder;

                contentSearchPaths.Add("Images/New_V1");

                // Assets are looked up in Fonts, Sounds and then Images/New_V1, in list order.
                gameView.ContentManager.SearchPaths = contentSearchPaths;

                var scene = new CCScene(gameView);
                var layer = new LuckyWheelGameLayer();
                // The layer is configured before it is added to the scene, and RunWithScene then
                // starts rendering it.
                layer.SetConfig(10, CCColor4B.Red, null);
                scene.AddLayer(layer);

                gameView.RunWithScene(scene);
            }
        }

    }
}
