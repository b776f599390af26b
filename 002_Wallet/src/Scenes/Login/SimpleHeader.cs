/*
 * Builds a fixed-height header bar with a back arrow, a larger transparent tap area over the
 * arrow, and a centered label. Its default back action pops the navigation stack when the login
 * page was pushed, and shows the logged-out home page otherwise. A caller can pass its own command
 * to replace that action.
 */
using System;
using System.Linq;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.Login
{
    public class SimpleHeader : CustomAbsoluteLayout
    {
        /// <summary>
        /// Read once when the type is first used, so later changes to App.SafeAreaTop do not affect
        /// headers.
        /// </summary>
        static double topPadding = App.SafeAreaTop;
        public static double FixedHeight => Device.RuntimePlatform == Device.iOS ? 50 + topPadding : 50;

        public Command BackCommand = new Command(async () =>
        {
            if (LoginPage.ShouldBePushed)
            {
                // With two or fewer pages, this pop leaves the root page alone, so the flag is
                // cleared and later back presses go to the logged-out home page. Example: a count
                // of 2 clears the flag, and the pop leaves 1 page.
                if (App.Instance.MainPage.Navigation.NavigationStack.Count <= 2)
                {
                    LoginPage.ShouldBePushed = false;
                }
                await App.Instance.MainPage.Navigation.PopAsync();
            }
            else
            {
                await App.Instance.ShowHomeLoggedOutAsync();
            }
        });

        public SimpleHeader(string id, string pageId,
            Command command = null,
            bool isShowBackBtn = true)
            : base(id, pageId)
        {
            if (command != null)
                BackCommand = command;
            HeightRequest = FixedHeight;
            Padding = new Thickness(0, topPadding, 0, 0);
            VerticalOptions = LayoutOptions.Start;
            var iconBack = new CustomImage
            {
                Source = ThemeHelper.ImageResourceForImageName("arrow_back.png"),
                IsVisible = isShowBackBtn
            };
            var tapBackGesture = new TapGestureRecognizer { Command = BackCommand };
            var background = new CustomBoxView()
            {
                Color = Color.Transparent,
                IsVisible = isShowBackBtn
            };
            background.GestureRecognizers.Add(tapBackGesture);
            Children.Add(iconBack, new Rectangle(20, 0.5, 25, 25), AbsoluteLayoutFlags.YProportional);
            // The transparent 40x40 box spans x 15 to 55 around the 25x25 arrow at x 20 to 45. It
            // is added after the arrow, so it lies on top and receives the taps.
            Children.Add(background, new Rectangle(15, 0.5, 40, 40), AbsoluteLayoutFlags.YProportional);
            // Header label
            var label = new CustomLabel(id + "_label", pageId);
            // The label is centered and takes 80 percent of the width. On iOS its height is 50 +
            // topPadding − topPadding − 10 = 40.
            Children.Add(label, new Rectangle(0.5, 0.5, .8, FixedHeight - topPadding - 10), AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
        }
    }
}
