/*
 * Shows news and promotions as a swipeable, auto-advancing carousel inside the header page, bound
 * to NewsAndPromotionsViewModel for its items and current Position. BuildContentContainer lays out
 * an absolute panel holding the carousel, previous/next arrows, a white empty-state box and, for
 * guests without a brand code, a sign-up icon. OnAppearing awaits the view model's InitializeData
 * behind a loading screen. UpdateTopUILabels then pushes the items in, hides the empty box and,
 * when there are two or more items and a positive slide interval, shows the arrows and starts the
 * auto-slide timer. Touching a cell pauses sliding until a one-second countdown restarts it, while
 * OnDisappearing clears both running flags so the timers end on their next tick.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using static CarouselView.FormsPlugin.Abstractions.CarouselViewControl;

namespace Wallet.Views
{
    public partial class NewsAndPromotionsPage : HeaderBasePage<INewsAndPromotionsView, NewsAndPromotionsViewModel>, INewsAndPromotionsView
    {
        #region ATTRIBUTES
        private Xamarin.Forms.AbsoluteLayout carouselPanel;
        private CustomImage btnPrevious;
        private CustomImage btnNext;

        /// <summary>
        /// Gates the auto-slide timer: each tick returns false once this is cleared, and
        /// StopAutoSlide only schedules a restart when it is set.
        /// </summary>
        private bool IsRunning = false;

        private CustomLabel labelHeader;
        private CustomLabel noRecordLabel;

        private AbsoluteLayout emptyBox;

        private CarouselViewControl carouselItems;

        /// <summary>
        /// Seconds left before auto-slide resumes after a cell touch; reset to the app's slide
        /// interval on every touch.
        /// </summary>
        private int autoSlideCountDown;
        /// <summary>
        /// Bumped by each StartAutoSlideTimer call; a timer whose captured value no longer matches
        /// stops on its next tick, so a restart never leaves two timers advancing Position.
        /// </summary>
        private int autoSlideGeneration;

        private CustomImage signupIcon;

        /// <summary>
        /// Set by any carousel Scrolled event and cleared by OnPositionSelected, so each scroll
        /// triggers at most one rotation of the items.
        /// </summary>
        private bool is_scrolled = false;
        #endregion

        #region VIEW PROPERTIES
        protected override string pageId
        {
            get => "NewsAndPromotionsPage";
        }

        public override INewsAndPromotionsView GetMvvmView()
        {
            return this;
        }

        public NewsAndPromotionsPage()
        {
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Button offsets and the sign-up icon read BrandCode when they are built, while
        /// OnAppearing and ShouldShowTopRightButton read it each time they run.
        /// </summary>
        public void SetBrandCode(string brandCode)
        {
            this.viewModel.BrandCode = brandCode;
        }

        protected override bool ShouldShowTopRightButton()
        {
            // The top-right button appears only when no brand code is set, including when the view
            // model is still null.
            return string.IsNullOrEmpty(viewModel?.BrandCode);
        }

        protected override bool ShouldShowMenuButton()
        {
            return true;
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();
            ShowLoadingScreen(true, Message.LoadingHome);

            viewModel.IsMobileExclusive = false;
            // Re-enables the touch countdown that OnDisappearing switched off, so a cell touch can
            // again resume sliding.
            this.IsTouchCountdownRunning = true;

            // The check requires the icon to be visible, so once a brand code hides it nothing in
            // this page shows it again.
            if (!App.Instance.AppSettings.IsUserLoggedIn() && signupIcon != null
                && ((VisualElement)signupIcon).IsVisible){
                ((VisualElement)signupIcon).IsVisible = string.IsNullOrEmpty(viewModel.BrandCode);
            }

            // The loading screen stays up until the view model finishes loading.
            await this.viewModel.InitializeData();
            ShowLoadingScreen(false, null);

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Both timers read these flags on their next tick and return false, so leaving the
            // page stops auto-slide and any pending resume countdown.
            this.IsRunning = false;
            this.IsTouchCountdownRunning = false;
        }
        #endregion

        #region USER INTERFACE CONSTRUCTION
        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            //Content Structure
            //  ContentContainer
            //      |--- CarouselPanel
            //              |--- CarouselView
            //              |--- Navigation buttons
            //              |--- EmptyBox
            //              |--- SignUpIcon

            //Create UI components
            this.carouselPanel = new AbsoluteLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            this.contentContainer.ControlId = "ContentContainer";
            this.contentContainer.PageId = this.pageId;
            ThemeHelper.ApplyTheme(this.contentContainer);
            this.contentContainer.Children.Add(this.carouselPanel);

            BuildTopUILabels();
            BuildEmptyMessagePage();
            BuildSignupIcon();
        }


        private void BuildTopUILabels()
        {
            //Setting the BindingContext
            base.BindingContext = this.viewModel;

            this.carouselItems = new CarouselView.FormsPlugin.Abstractions.CarouselViewControl()
            {
                ItemTemplate = new DataTemplate(typeof(CarouselViewCell)),
                InterPageSpacing = 0,
                ShowIndicators = false,
                IsSwipeEnabled = true,
                Orientation = CarouselViewOrientation.Horizontal,
            };

            this.carouselItems.SetBinding(PositionProperty, "Position");
            this.carouselItems.SetBinding(ItemsSourceProperty, "ItemsSource");

            // Fills the whole panel; children added after it, such as the arrows and the empty
            // box, are drawn on top of it.
            this.carouselPanel.Children.Add(this.carouselItems, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            BuildNavigationButtons();

            //Fix CarouselViewClipping issue on Android
            if (Device.RuntimePlatform.Equals(Device.Android))
            {
                this.carouselItems.PositionSelected += OnPositionSelected;
            }

            // Marks that the user is scrolling, which lets OnPositionSelected rotate the list.
            this.carouselItems.Scrolled += (sender, e) => { is_scrolled = true; };
            
        }

        /// <summary>
        /// Keeps the carousel looping: landing on either end moves an item from the opposite end
        /// next to the current one, removing it first and re-adding it on a one-tick timer. Both
        /// branches do nothing with fewer than two items.
        /// </summary>
        private void OnPositionSelected(object sender, PositionSelectedEventArgs e)
        {
            if (!is_scrolled)
            {
                return;
            }
            else
            {
                is_scrolled = false;
            }

            if (e.NewValue == 0)
            {
              
                if (viewModel?.ItemsSource?.Count > 1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Moves the last item to the front. For A,B,C,D at position 0: D is
                        // removed, giving A,B,C, then inserted at 0, giving D,A,B,C.
                        var firstItem = viewModel.ItemsSource[viewModel.ItemsSource.Count - 1];
                        viewModel.ItemsSource.Remove(firstItem);
                        Device.StartTimer(TimeSpan.FromTicks(1), () =>
                        {
                            viewModel.ItemsSource.Insert(0, firstItem);
                            return false;
                        });

                    });
                    return;
                }

            }
            else if (e.NewValue == viewModel.ItemsSource.Count - 1)
            {
                if (viewModel?.ItemsSource?.Count > 1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Moves the first item to the end. For A,B,C,D at position 3: A is
                        // removed, giving B,C,D, then appended, giving B,C,D,A.
                        var lastItem = viewModel.ItemsSource[0];
                        viewModel.ItemsSource.Remove(lastItem);
                        Device.StartTimer(TimeSpan.FromTicks(1), () =>
                        {
                            viewModel.ItemsSource.Add(lastItem);
                            return false;
                        });
                    });

                }
            }
        }

        /// <summary>
        /// Pauses auto-slide after a cell touch. If it is running, clearing IsRunning ends the
        /// current timer, and a one-second timer counts autoSlideCountDown down and restarts
        /// sliding at zero. If it is already paused, only the countdown is reset, so the pending
        /// timer waits longer. With an interval of 5 the count goes 5,4,3,2,1,0 and sliding
        /// restarts about six seconds after the touch.
        /// </summary>
        private void StopAutoSlide()
        {
            this.autoSlideCountDown = App.Instance.CarouselAutoSlideInterval;

            if (this.IsRunning)
            {
                Device.BeginInvokeOnMainThread(() => {
                    this.IsRunning = false;
                });

                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    if (autoSlideCountDown == 0)
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            this.IsRunning = true;
                            StartAutoSlideTimer();
                        });
                        return false;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            this.autoSlideCountDown--;
                        });
                        // Keeps counting only while the page is showing. Once the page disappears,
                        // sliding is not resumed by this timer.
                        return this.IsTouchCountdownRunning;
                    }
                });
            }
        }

        private void BuildNavigationButtons()
        {
            // When a brand code is set the arrows sit lower, by half the sub-header label height
            // as well.
            double viewHeight = !String.IsNullOrEmpty(viewModel.BrandCode) ? viewModel.Height_HeaderLabel + viewModel.Height_SubHeaderLabel : viewModel.Height_HeaderLabel;
            this.btnPrevious = new CustomImage("Carousel_Nav_Left", this.pageId)
            {
                HeightRequest = 40,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = false,
                BackgroundColor = Color.Transparent,
            };
            var btnPrevTapGestureRecognizer = new TapGestureRecognizer();
            btnPrevTapGestureRecognizer.Tapped += (s, e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                if (this.viewModel.Position > 0)
                {
                    viewModel.Position--;
                }
                else
                {
                    // Tapping previous on the first item wraps to the last one, or to 0 when there
                    // are no items.
                    viewModel.Position = viewModel.ItemsSource?.Count > 0 ? viewModel.ItemsSource.Count - 1 : 0;
                }
                });
            };
            this.btnPrevious.GestureRecognizers.Add(btnPrevTapGestureRecognizer);
            // Only height is proportional, so the arrow spans the panel's height at an absolute x
            // of 10, width of 50 and y of half the header height.
            this.carouselPanel.Children.Add(this.btnPrevious, new Rectangle(10, viewHeight / 2, 50, 1), AbsoluteLayoutFlags.HeightProportional);


            this.btnNext = new CustomImage("Carousel_Nav_Right", this.pageId)
            {
                HeightRequest = 40,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = false,
                BackgroundColor = Color.Transparent,
            };
            var btnNextTapGestureRecognizer = new TapGestureRecognizer();
            btnNextTapGestureRecognizer.Tapped += (s, e) =>
            {
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                // When ItemsSource is null the comparison is false, so Position resets to 0. On
                // the last item it wraps to the first.
                if (this.viewModel.Position < this.viewModel.ItemsSource?.Count - 1)
                {
                    viewModel.Position++;
                }
                else
                {
                    viewModel.Position = 0;
                }
                });
            };
            this.btnNext.GestureRecognizers.Add(btnNextTapGestureRecognizer);
            // Placed at the right edge; y and width stay absolute, and the height spans the whole panel.
            this.carouselPanel.Children.Add(this.btnNext, new Rectangle(1, viewHeight / 2, 50, 1), AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
        }

        private void BuildEmptyMessagePage()
        {
            // Added after the carousel and sized to the whole panel, so when visible it covers the
            // carousel with a white background.
            this.emptyBox = new AbsoluteLayout()
            {
                BackgroundColor = Color.White,
                IsVisible = false,
            };
            this.carouselPanel.Children.Add(this.emptyBox, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);
            this.labelHeader = new CustomLabel("LabelHeader", this.pageId)
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // A full-width header strip 30 units tall at the top of the box.
            this.emptyBox.Children.Add(this.labelHeader, new Rectangle(0, 0, 1, 30), AbsoluteLayoutFlags.WidthProportional);
            // Setting position of  NoRecord Label
            this.noRecordLabel = new CustomLabel("noRecordLabel", this.pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            this.emptyBox.Children.Add(this.noRecordLabel, new Rectangle(0, 31, 1, 1), AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Only shows the empty box; UpdateTopUILabels hides it again when items arrive.
        /// </summary>
        public void UpdateEmptyMessagePage()
        {
            this.emptyBox.IsVisible = true;
        }

        public void UpdateTopUILabels()
        {
            // The carousel is created during BuildContentContainer; before that there is nothing
            // to update.
            if (this.carouselItems == null)
            {
                return;
            }
            this.carouselItems.ItemsSource = this.viewModel.ItemsSource;
            this.emptyBox.IsVisible = false;
            UpdateNavigationButtons();
        }

        /// <summary>
        /// The icon is only created for a guest with no brand code, so signupIcon stays null
        /// otherwise, and OnAppearing checks for that.
        /// </summary>
        private void BuildSignupIcon()
        {
            if (!App.Instance.AppSettings.IsUserLoggedIn() && String.IsNullOrEmpty(viewModel.BrandCode))
            {
                this.signupIcon = new CustomImage("Signup_Tap", pageId)
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 50
                };

                var tapped = new TapGestureRecognizer();
                tapped.Tapped += async (s, e) =>
                {
                    await TapManager.GetInstance().AllowOneAsync(async () =>
                    {
                        await App.Instance.ShowSignUpAsync(null, false, "");
                    });
                };
                this.signupIcon.GestureRecognizers.Add(tapped);


                this.carouselPanel.Children.Add(this.signupIcon, new Rectangle(10, -10, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
            }
        }


        private void UpdateNavigationButtons()
        {
            // Arrows and auto-slide need at least two items and a positive interval; with one item
            // or a zero interval the arrows stay hidden and nothing advances.
            if (viewModel?.ItemsSource?.Count > 1 && App.Instance.CarouselAutoSlideInterval > 0)
            {
                this.btnPrevious.IsVisible = this.btnNext.IsVisible = true;
                this.IsRunning = true;
                StartAutoSlideTimer();
            }
        }

        /// <summary>
        /// Starts a repeating timer at the app's slide interval that advances Position and wraps to
        /// 0 after the last item. The timer runs until IsRunning is cleared or a newer call changes
        /// the generation.
        /// </summary>
        private void StartAutoSlideTimer()
        {
            if (viewModel?.ItemsSource?.Count > 1)
            {
                this.btnPrevious.IsVisible = this.btnNext.IsVisible = true;
                this.IsRunning = true;
                // Captured by the timer callback below so an older timer can tell it has been
                // replaced.
                var generation = ++this.autoSlideGeneration;

                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(App.Instance.CarouselAutoSlideInterval), () =>
                {
                    if (!IsRunning || generation != this.autoSlideGeneration)
                    {
                        return false;
                    }

                    if (this.viewModel.Position < this.viewModel.ItemsSource?.Count - 1)
                    {
                        viewModel.Position++;
                    }
                    else
                    {
                        viewModel.Position = 0;
                    }

                    // Returning true keeps the timer repeating at the same interval.
                    return this.IsRunning;
                });
            }
        }

        /// <summary>
        /// Lets the resume countdown in StopAutoSlide keep ticking. OnAppearing sets it and
        /// OnDisappearing clears it.
        /// </summary>
        private bool IsTouchCountdownRunning = true;
        #endregion

        #region VIEW EVENTs
        /// <summary>
        /// Any gesture on a carousel cell pauses auto-slide through StopAutoSlide.
        /// </summary>
        void INewsAndPromotionsView.HandleCellGesture()
        {
            this.StopAutoSlide();
        }
        #endregion
    }
}
