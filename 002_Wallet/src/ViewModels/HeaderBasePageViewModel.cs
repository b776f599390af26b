/*
 * Provides the shared behaviour of header-style pages: loading indicators, the menu, back and done
 * buttons, page navigation, screen-access tracking, exception handling and location lookup. Each
 * method works on the bound View or on App.Instance, so subclasses only add their page-specific
 * calls. Back and Done both hand their navigation to App.Instance.ProcessSaveUnChangedProfile as
 * an action instead of navigating directly. Both do nothing while
 * App.Instance.GotoMyPreferencePage is set.
 */
using System;
using Wallet.Models.Network;
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Views;
using System.Threading.Tasks;
using Wallet.Utils;
using Plugin.SimpleLogger;
using Plugin.Geolocator.Abstractions;
using Position = Plugin.Geolocator.Abstractions.Position;
using System.Net.Http;
using Wallet.Helpers;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Responses;
using Refit;
using Plugin.Geolocator;
using System.Runtime.CompilerServices;

namespace Wallet.ViewModels
{
    public class HeaderBasePageViewModel<V> : MvvmViewModel<V> where V : IHeaderBasePageView
    {
        /// <summary>
        /// Set for 300 ms after a back press so that a second press inside that window is ignored.
        /// </summary>
        private bool isPressingBackBtn = false;

        public void UpdateTabBarLayout()
        {
            this.View.UpdateTabBarLayout();
        }

        public void ShowLoadingScreen(string message = null)
        {
            this.View.ShowLoadingScreen(true, message);
        }

        public void HideLoadingScreen()
        {
            this.View.ShowLoadingScreen(false);
        }

        public void MenuButtonClickedHandler(object sender, EventArgs ea)
        {
            App.Instance.MainContentPage.IsPresented = true;
        }

        public bool IsPressingBackBtn()
        {
            return isPressingBackBtn;
        }

        public void OnPressingBackBtn()
        {
			this.isPressingBackBtn = true;
			// The callback returns false, so the timer fires once and clears the flag; a press
			// after 300 ms is handled again.
			Device.StartTimer(TimeSpan.FromMilliseconds(300), () => 
			{
				this.isPressingBackBtn = false;
				return false;
			});
        }

        public void BackButtonClickedHandler(object sender, EventArgs ea)
        {
            if (App.Instance.GotoMyPreferencePage) return;
            //Ignore this event to avoid double pressing 
            if (IsPressingBackBtn())
            {
                return;
            }

            // Setting the flag here, before the pop is handed off, makes any second press within
            // 300 ms return at the check above.
            OnPressingBackBtn();


            var nextAction = new Action(() =>
            {
                try
                {
                    App.Instance.MainPage.Navigation.PopAsync();
                }
                catch (Exception)
                {
                }

            });

            App.Instance.ProcessSaveUnChangedProfile(nextAction);
        }

        public void DoneButtonClickedHandler(object sender, EventArgs ea)
        {
            if (App.Instance.GotoMyPreferencePage) return;
            Action action = async () =>
            {
                try
                { 
                    // With more than the root page on the detail stack, one page is popped.
                    // Otherwise the app goes to the logged-in or logged-out home page depending on
                    // login state.
                    if (App.Instance.MainContentPage.Detail.Navigation.NavigationStack.Count > 1)
                    {
                        await App.Instance.MainPage.Navigation.PopAsync();
                    }
                    else if (App.Instance.AppSettings.IsUserLoggedIn())
                    {
                        App.Instance.ShowLoggedInHomePage();
                    }
                    else
                    {
                        await App.Instance.ShowHomeLoggedOutAsync();
                    }
                }
                catch (Exception)
                {
                }
            };

            App.Instance.ProcessSaveUnChangedProfile(action);
        }

        public virtual void PointGroupPressed()
        {
            // Replaces the detail page instead of pushing onto the navigation stack, unlike
            // OpenPageAsync.
            OpenPageNonBack(new MyAccountPage());
        }

        public async Task OpenPageAsync(ContentPage page)
        {
            await App.Instance.MainPage.Navigation.PushAsync(page);
        }

        public void OpenPageNonBack(ContentPage page)
        {
            App.Instance.MainContentPage.SetDetailPage(page);
        }
        
        public virtual void HeaderRightButtonClickedHandler(object sender, EventArgs ea)
        {
            // Logged-in users get the more-info web view; everyone else is sent to
            // App.Instance.ShowLogin(false).
            if (App.Instance.AppSettings.IsUserLoggedIn())
            {
				View.ShowWebView(App.Instance.MoreInfoUrl);
            }
            else
            {
                App.Instance.ShowLogin(false);
            }
        }

        public void TrackingAction(InteractionCode actionCode = InteractionCode.Default)
        {
            // Default means no code was given, so one is derived from the page type. If the page
            // type has no mapping, the code stays Default and nothing is tracked. Example: on a
            // BrandsPage, TrackingAction() sends Access_Brands.
            if (actionCode == InteractionCode.Default)
            {
                actionCode = GetActionCode();
            }
            if (actionCode != InteractionCode.Default)
            {
                Wallet.Utils.TrackingManager.GetInstance().Tracking(actionCode, null, null);
            }
        }

        public InteractionCode GetActionCode()
        {
            // Tests the concrete page type of View in this order and returns the first match; any
            // page not listed gives Default.
            if (this.View is Views.FeedBackPage)
            {
                return InteractionCode.Access_Feedback;
            }
            else if (this.View is ScanHistoryPage)
            {
                return InteractionCode.Access_Scan_Code_History;
            }
            else if (this.View is ScanForSizePage)
            {
                return InteractionCode.Access_Scan_Code;
            }
            else if (this.View is StoreLocatorPage)
            {
                return InteractionCode.Access_Store_Locator;
            }
            else if (this.View is BrandsPage)
            {
                return InteractionCode.Access_Brands;
            }
            else if (this.View is MobileExclusivesPage)
            {
                return InteractionCode.Access_Mobile_Exclusives;
            }
            else if (this.View is NewsAndPromotionsPage)
            {
                return InteractionCode.Access_News_Promotion;
            }
            else if (this.View is HomePage)
            {
                return InteractionCode.Access_My_Card;
            }
            else if (this.View is MembershipPage)
            {
                return InteractionCode.Access_Membership;
            }
            else if (this.View is Views.Pages.ReceiptListPage)
            {
                return InteractionCode.Access_Receipt;
            }

            return InteractionCode.Default;
        }

        public virtual void HandleApiException(ApiException ex, bool showErrorToUser = true)
        {
			// Hides the loading screen before any error is displayed, and logs the exception
			// whether or not showErrorToUser is set.
			this.View.ShowLoadingScreen(false);
			if (showErrorToUser)
			{
				this.View.DisplayLoadError(WalletService.GetErrorCode(ex));
			}
			CrossSimpleLogger.Current.Error("API exception: " + ex.ToString(), ex);
        }

		public virtual void HandleGeneralException(Exception ex, bool showErrorToUser = true)
		{
			// Follows the same order as HandleApiException, but the user sees the generic
			// something-wrong error instead of one mapped from the service.
			this.View.ShowLoadingScreen(false);
			if (showErrorToUser)
			{
				this.View.DisplayLoadError(Errors.SomethingWrong());
			}
			CrossSimpleLogger.Current.Error("General exception: " + ex.ToString(), ex);
		}

        public virtual async Task<Position> GetLocationAsync()
        {
            try
            {
                // Any exception from the helper becomes a null position. Callers such as the
                // find-us search then treat it as no location rather than as an error.
                return await Wallet.Helpers.LocationHelper.GetLocation();
            }
            catch(Exception)
            {
                return null;
            }

        }
    }
}
