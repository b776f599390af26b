/*
 * Hosts a CocosSharp lucky-wheel game inside the app's header page and shows failure, success and
 * how-to-play dialogs for the game view model. BuildContentContainer turns on the header's points
 * group and adds a CocosSharpView sized from the screen. Once the native view exists, LoadGame
 * sets content search paths and runs a scene holding a LuckyWheelGameLayer given the view model.
 * OnAppearing copies the header color to the shared GameDataManager's spin button and unpauses the
 * game, and OnDisappearing pauses it.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Wallet.Helpers;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class LuckyWheelGamePage : HeaderBasePage<IGameView, GameViewModel>, IGameView
    {
        private CocosSharpView gameView;

        private AbsoluteLayout _rootLayout;

        CustomStackLayout abs;

        protected override string pageId { get => "LuckyWheelGamePage"; }

        protected override bool ShouldShowMenuButton()
        {
            return true;
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override void OnDisappearing()
        {
            GameStop();
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-read on every appearance so the spin button matches the header's current color,
            // stored as a hex string.
            GameDataManager.GetInstance().SpinButton.BackgroundColor = headerBarLayout.BackgroundColor.ToHexString();
            GameRunning();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        private void GameRunning()
        {
            // gameView is null until AddGameView runs, so pausing or resuming before then is
            // skipped.
            if (gameView != null)
            {
                gameView.Paused = false;
            }
        }

        private void GameStop()
        {
            if (gameView != null)
            {
                gameView.Paused = true;
            }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            // Kept so that dialogs are attached to the page's main container and overlay the whole
            // page.
            _rootLayout = mainContainerLayout;

            headerBarLayout.ShowPointsGroup(true);
            AddGameView();
            // The shared manager's dialog title color follows the header bar's background.
            GameDataManager.GetInstance().DiaglogTitleTextColor = headerBarLayout.BackgroundColor;
        }

        private void AddGameView()
        {
            // On Android the design width is fixed at 640 and the height scaled to keep the
            // screen's aspect ratio. A 360 by 720 screen gives 640 by 1280, before the fixed
            // header and tab bar heights are subtracted and the result is multiplied by
            // ScaleFactor.
            double gameViewWidth = App.ScreenWidth, gameViewHeight = App.ScreenHeight;
            if (Device.RuntimePlatform == Device.Android)
            {
                gameViewWidth = 640;
                gameViewHeight = App.ScreenHeight * gameViewWidth / App.ScreenWidth;
            }
            double appViewHeight = (gameViewHeight - HeaderLayout.FixedHeight - TabBarLayout.FixedHeight) * App.ScaleFactor;
            double appViewWidth = gameViewWidth * App.ScaleFactor;
            gameView = new CocosSharpView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DesignResolution = new Size(appViewWidth, appViewHeight),
                BackgroundColor = Xamarin.Forms.Color.White
            };
            // A scene can only be run once the native game view exists, so loading waits for
            // ViewCreated.
            gameView.ViewCreated += LoadGame;

            abs = new CustomStackLayout("HomeBackground")
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            abs.Children.Add(gameView);
            contentContainer.Children.Add(abs);
            mainContainerLayout.BackgroundColor = GameDataManager.GetInstance().AppBackgroundColor;
        }

        private void LoadGame(object sender, EventArgs e)
        {
            // If the sender is not a CCGameView, no scene is loaded.
            var gameView = sender as CCGameView;
            if (gameView != null)
            {
                var contentSearchPaths = new List<string> {
                    "Fonts", "Sounds"
                };

                var screenSize = gameView.ViewSize;
                var designResolution = gameView.DesignResolution;

                // NoBorder fills the view without letterboxing and trims whichever dimension
                // overflows the design aspect ratio.
                gameView.ResolutionPolicy = CCViewResolutionPolicy.NoBorder;
                // The content manager searches Fonts, then Sounds, then Images/New_V1.
                contentSearchPaths.Add("Images/New_V1");

                gameView.ContentManager.SearchPaths = contentSearchPaths;

                var scene = new CCScene(gameView);
                var gameLayer = new LuckyWheelGameLayer();
                gameLayer.SetConfig(10, GameDataManager.GetInstance().ButtonBackgroundColor4B, viewModel);
                scene.AddLayer(gameLayer);

                gameView.RunWithScene(scene);
            }
        }

        public void ShowDialogFailed(string message)
        {
            // Device.StartTimer runs its callback on the main thread, and returning false makes it
            // fire only once, so the dialog is shown a moment later on the UI thread.
            Device.StartTimer(TimeSpan.FromMilliseconds(2), () =>
            {
                DialogFailed.Create(_rootLayout, "Oops!", message).Show();
                return false;
            });
        }

        public void ShowDialogHowToPlay(string how_to_play, string term_and_conditions)
        {
            // Unlike the result dialogs, this one is posted straight to the main thread instead of
            // through a one-shot timer.
            Device.BeginInvokeOnMainThread(() =>
            {
                DialogHowToPlay.Create(_rootLayout, how_to_play, term_and_conditions).Show();
            });
        }

        public void ShowDialogSuccess(string message)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(2), () =>
            {
                DialogSuccess.Create(_rootLayout, "Congratulation", message).Show();
                return false;
            });
        }

        public override IGameView GetMvvmView() => this;
    }
}
