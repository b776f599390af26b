/*
 * Runs an introduction carousel. On appearing, the page shows a loading screen and asks the view
 * model to turn the configured intro entries into carousel cells. The view model then calls back
 * HandleDataLoaded, which builds either the carousel or an empty-state message with a skip button.
 * When there is more than one page and a positive interval, a timer advances the bound Position. A
 * touch on a cell pauses it, and a one-second countdown timer restarts it. A generation counter
 * makes older slide timers stop themselves.
 */
using System;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.Views.Custom;
using Wallet.Views.ViewCells;
using Xamarin.CustomControls;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.Essentials;


namespace Wallet.Scenes.Introduction
{	
	public class IntroductionViewModel :
		MvvmViewModel<IntroductionView>,
		System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Taken from app configuration; the page checks it for null or empty before building the
		/// carousel.
		/// </summary>
		public System.Collections.Generic.IList<PreLoadIntroductionInfo> PageItems;
		private int _position;



		public System.Collections.ObjectModel.ObservableCollection<View> ItemsSource { get; set; }

		public void LoadImages()
		{
			try
			{
				ItemsSource = new System.Collections.ObjectModel.ObservableCollection<View> ();
				PageItems = App.Instance.appConfig.ListPreLoadIntroductionInfos;
				for (int i = 0; i < PageItems.Count; i++) {
					// Each cell gets its entry's content URL and the gesture callback, and its
					// BindingContext is set to its index. If PageItems is null, reading Count
					// throws, the catch reports it, and the finally still calls HandleDataLoaded,
					// which sees null and builds the empty state.
					ItemsSource.Add(new CarouselViewCell(0, 0,null,null, PageItems[i].ContentURL, HandleCellGesture) { BindingContext = i });
				}
			}
			catch (System.Exception ex)
			{
				// Exception details are written into the shared report model before it is sent.
				App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
				App.Instance.SendExceptionReport();
			}
			finally
			{
				// Runs on success and failure alike, so the view always learns that loading ended
				// and can hide the loading screen.
				View.HandleDataLoaded();
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public string BrandCode { get; set; }
		public bool IsMobileExclusive { get; set; }

		public void HandleCellGesture()
		{
			View.HandleCellGesture();
		}

		public int Position
		{
			get { return _position; }
			// The carousel's Position property is bound to this, so a change made here (for
			// example by ShowNextSlide) moves the visible page.
			set { SetObservableProperty(ref _position, value, nameof(Position)); }
		}


		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged == null) return;
			PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		protected void SetObservableProperty<T>(
			ref T field, T value,
			[System.Runtime.CompilerServices.CallerMemberName] string propertyName = ""
		)
		{
			// No event is raised when the value is unchanged; setting Position to 2 while it is
			// already 2 notifies nothing.
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return;
			field = value;
			OnPropertyChanged(propertyName);
		}
	}

	public class IntroductionPageV2 :
		BaseContentPage<IntroductionView, IntroductionViewModel>,
		IntroductionView,
		MvvmView
	{
		CarouselView.FormsPlugin.Abstractions.CarouselViewControl carouselItems;
		AbsoluteLayout carouselPanel;
		/// <summary>
		/// Seconds left before auto-sliding resumes after a touch.
		/// </summary>
		private int autoSlideCountDown = 0;
		/// <summary>
		/// Incremented on each start of the slide timer; a timer whose captured value no longer
		/// matches stops at its next tick.
		/// </summary>
		private int autoSlideGeneration = 0;
		/// <summary>
		/// When false, ShowNextSlide returns false and the slide timer ends.
		/// </summary>
		bool IsRunning = false;

		protected override string pageId { get {return "IntroductionPage"; }}

		public override IntroductionView GetMvvmView() { return this; }

		protected override void OnAppearing()
		{
			base.OnAppearing();
			ShowLoadingScreen(true);
			viewModel.LoadImages();
		}

		public void HandleDataLoaded()
		{
			if (viewModel.PageItems != null && viewModel.PageItems.Count > 0)
			{
				BuildCarouselView();
			}
			else
				BuildEmptyIntroduction();

			ShowLoadingScreen(false);
		}

		public void UpdateTopUILabels()
		{
			if (carouselItems == null)
				return;

			carouselItems.ItemsSource = viewModel.ItemsSource;
		}

		private void BuildCarouselView()
		{
			// Needed so the string bindings "Position" and "ItemsSource" below resolve against the
			// view model.
			this.BindingContext = viewModel;
			carouselPanel = new AbsoluteLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Transparent
			};

            var skipButtonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,

            };

            CustomButton skip_button = null;
            if (IsNewLayout)
            {
                skip_button = new CustomButton("SkipButton", pageId) { HeightRequest = 46, Text = "ENTER", CharacterSpacing = 1.1 };
            }
            else
            {
                skip_button = new CustomButton("SkipButton", pageId);
            }
            skip_button.Clicked += async (s, e) => { await SkipButtonAsync_Clicked(s, e); };
            skipButtonLayout.Children.Add(skip_button);
            carouselItems = new CarouselView.FormsPlugin.Abstractions.CarouselViewControl();
			carouselItems.ItemTemplate = new DataTemplate(typeof(CarouselViewCell));
			carouselItems.InterPageSpacing = 0;
			carouselItems.ShowIndicators = false;
			carouselItems.IndicatorsTintColor = Color.Gray;
			carouselItems.CurrentPageIndicatorTintColor = Color.Orange;
			carouselItems.IsSwipeEnabled = true;
			carouselItems.Orientation = CarouselViewOrientation.Horizontal;
			// Binds the carousel's page index to viewModel.Position, which is how the auto-slide
			// timer turns pages.
			carouselItems.SetBinding(CarouselView.FormsPlugin.Abstractions.CarouselViewControl.PositionProperty, "Position");
			carouselItems.SetBinding(CarouselView.FormsPlugin.Abstractions.CarouselViewControl.ItemsSourceProperty, "ItemsSource");

			carouselPanel.Children.Add(carouselItems,
												new Rectangle(0, 0, 1, 1),
												AbsoluteLayoutFlags.All);

			// Centered horizontally at 95% of the height, 86% wide, with automatic height.
			carouselPanel.Children.Add(skipButtonLayout,
												new Rectangle(0.5, 0.95, 0.86, AbsoluteLayout.AutoSize),
												AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

			carouselItems.BackgroundColor = Color.FromHex("#ffffff");

			carouselItems.Scrolled += (object sender, CarouselView.FormsPlugin.Abstractions.ScrolledEventArgs e) => {

			};
			
			carouselItems.ItemsSource = viewModel.ItemsSource;
			Content = carouselPanel;
			// Nếu Độ dài lớn 1 và thời gian >0 thì hiện điều chỉnh, còn không thì ẩn nó đi
			if ((viewModel.ItemsSource?.Count ?? 0) > 1 && App.Instance.CarouselAutoSlideInterval > 0)
				{
				carouselItems.ShowIndicators = true;
				IsRunning = true;
				StartAutoSlideTimer();
			}
		}

		private void BuildEmptyIntroduction()
		{
			var message_label = new CustomLabel("EmptyDataLabel", pageId) { HorizontalOptions = LayoutOptions.Center };
			var skip_button = new CustomButton("SkipButton", pageId) { HorizontalOptions = LayoutOptions.Center };
			skip_button.Clicked += async (s, e) => { await SkipButtonAsync_Clicked(s, e); };
			var nodataconatiner = new CustomStackLayout("Container", pageId);
			nodataconatiner.Children.Add(message_label);
			nodataconatiner.Children.Add(skip_button);
			// The empty state goes into the base page's mainContainerLayout, centered, at full
			// width.
			mainContainerLayout.Children.Add(nodataconatiner,
												new Rectangle(0.5, 0.5, 1, AbsoluteLayout.AutoSize),
												AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
		}

		async Task SkipButtonAsync_Clicked(object sender, EventArgs e)
		{
			// Stops the slide timer at its next tick before navigating away.
			IsRunning = false;
			if (App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen)
			{
				await App.Instance.ShowHomeLoggedOutAsync();
			}
			else
			{
				await App.Instance.ShowWelcomePageAsync();
			}
		}

		bool IsTouchCountdownRunning = true;
		private void StopAutoSlide()
		{
			// Every touch resets the countdown to the full interval, so repeated touches extend
			// the pause. If auto-sliding is already paused, only this reset happens, and the
			// running countdown timer counts down from the new value.
			autoSlideCountDown = App.Instance.CarouselAutoSlideInterval;
			if (IsRunning)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Pauses sliding; the current slide timer's next ShowNextSlide returns false
					// and ends it.
					IsRunning = false;
				});
				Device.StartTimer(
					TimeSpan.FromSeconds(1),
					() => {
						// With an interval of 5, the countdown runs 5 to 0 over five ticks, and
						// the sixth tick restarts sliding, roughly six seconds after the touch.
						if (autoSlideCountDown == 0)
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								IsRunning = true;
								// StartAutoSlideTimer bumps the generation, so an older slide
								// timer that has not ticked yet stops instead of sliding alongside
								// the new one.
								StartAutoSlideTimer();
							});
							return false;
						}
						else
						{
							Device.BeginInvokeOnMainThread(() =>
								{
									autoSlideCountDown--;
								});
							// Keeps the countdown timer repeating while the value is true.
							return IsTouchCountdownRunning;
						}
					});
			}
		}

		/// <summary>
		/// Starts only with more than one page and a positive interval. Each tick calls ShowNextSlide, and
		/// its return value decides whether the timer repeats.
		/// </summary>
		private void StartAutoSlideTimer()
		{
			if ((viewModel.ItemsSource?.Count ?? 0) > 1 && App.Instance.CarouselAutoSlideInterval > 0)
			{
				IsRunning = true;
				// The generation is captured in the closure, so this timer can tell whether a
				// newer one has replaced it.
				var generation = ++autoSlideGeneration;
				Device.StartTimer(TimeSpan.FromSeconds(App.Instance.CarouselAutoSlideInterval), () =>
				{
					if (generation != autoSlideGeneration)
						return false;
					return this.ShowNextSlide();
				});
			}
			else
				IsRunning = false;
		}

		/// <summary>
		/// Reached when a carousel cell reports a gesture through the view model's
		/// HandleCellGesture.
		/// </summary>
		void IntroductionView.HandleCellGesture()
		{
			StopAutoSlide();
		}

		bool ShowNextSlide()
		{
			if (!IsRunning)
				return false;
			// Wraps around: with 3 items, Position goes 0 to 1 to 2 and back to 0.
			if (viewModel.Position < (viewModel.ItemsSource?.Count ?? 0) - 1)
			{
				viewModel.Position++;
			}
			else
			{
				viewModel.Position = 0;
			}
			// The result tells Device.StartTimer whether to tick again.
			return IsRunning;
		}
	}
}
