/*
 * Turns a requested in-app action (login, sign-up, messages, vouchers, rewards, stores, web pages
 * and menu pages) into navigation, choosing the target from the logged-in state and the configured
 * menu items. Most handlers follow one pattern: a logged-in user, or a public menu item, is routed
 * by passing a SelectedItemChangedEventArgs to MainContentPage.OnItemSelected, while a guest is
 * sent through GoToNewPageWithLoginPageFirst with the same item. Pushes and pops run inside
 * Device.BeginInvokeOnMainThread. All handlers read or set shared flags on the App.Instance
 * singleton, such as IsLoginSuccess, IsInApp, IsDirectToProfile and IsDirectToAccountNotification.
 */
using System;
using System.Linq;
using Xamarin.Forms;

using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Responses;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.CustomWebView;

namespace Wallet.ActionsHandler {
	public class ActionsHandler {

		/// <summary>
		/// Only navigates when the user is neither in the app nor logged in. Otherwise the action
		/// does nothing, so the current page stays.
		/// </summary>
		protected virtual void OnDefaultAction() {
			if ((App.Instance.IsInApp || App.Instance.IsLoginSuccess)) {
				return;
			}
			App.Instance.MainContentPage.GotoDefaultPage();
		}

		/// <summary>
		/// A logged-in user is sent to the home page, unless already in the app, and never reaches
		/// a login page. A guest gets either the old login page or the login-with-account page.
		/// </summary>
		protected virtual void OnLoginAction() {
			if (App.Instance.IsLoginSuccess) {
				if (!App.Instance.IsInApp) {
					App.Instance.ShowLoggedInHomePage();
				}
				return;
			}

			// When the config does not allow hiding the boarding page, the old page is used and
			// the labels are not checked. Otherwise label visibility decides, and the old-link
			// check runs last. With both labels visible the old page wins; with neither visible
			// the new page is used.
			var useOldForgetPassword = !App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen;
			if (!useOldForgetPassword) {
				var labelOldLogin = new CustomLabel("Login_HyperLink", "BoardingLoginOptionsPage");
				var loginSceneLink = new CustomLabel("LogInWithExistingAccountButton", "BoardingLoginOptionsPage");
				if (loginSceneLink.IsVisible) {
					useOldForgetPassword = false;
				}
				if (labelOldLogin.IsVisible) {
					useOldForgetPassword = true;
				}
			}

			if (useOldForgetPassword) {
				App.Instance.MainContentPage.SetDetailPage(new Scenes.Login.LoginPage());
			}
			else {
				App.Instance.MainContentPage.SetDetailPage(new Scenes.LoginWithAccount.LoginWithAccountPage());
			}
			// Runs after the new detail page is set and pops that detail stack back to its root.
			Device.BeginInvokeOnMainThread(async () => await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync(true));
		}

		protected virtual void OnSignUpAction() {
			if (App.Instance.IsLoginSuccess) {
				if (!App.Instance.IsInApp) {
					App.Instance.ShowLoggedInHomePage();
				}
				return;
			}

			// Same choice as OnLoginAction, but keyed on the sign-up labels instead of the login
			// ones.
			var useOldSignUp = !App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen;
			if (!useOldSignUp) {
				var labelOldSignUp = new CustomLabel("SignUp_HyperLink", "BoardingLoginOptionsPage");
				var signUpSceneLink = new CustomLabel("SignUpButton", "BoardingLoginOptionsPage");
				if (signUpSceneLink.IsVisible) {
					useOldSignUp = false;
				}
				if (labelOldSignUp.IsVisible) {
					useOldSignUp = true;
				}
			}

			if (useOldSignUp) {
				App.Instance.MainContentPage.SetDetailPage((ContentPage)SignupPage.CreateSignUpPage(null, ""));
			}
			else {
				App.Instance.MainContentPage.SetDetailPage(new Scenes.NewSignUp.SignUpPageStep1());
			}
			Device.BeginInvokeOnMainThread(async () => await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync(true));
		}

		protected virtual void OnForgetPasswordAction() {
			if (App.Instance.IsLoginSuccess) {
				if (!App.Instance.IsInApp) {
					App.Instance.ShowLoggedInHomePage();
				}
				return;
			}

			var useOldForgetPassword = !App.Instance.appConfig.AllowHidingBoardingPageOnFirstAppOpen;
			if (!useOldForgetPassword) {
				var labelOldLogin = new CustomLabel("Login_HyperLink", "BoardingLoginOptionsPage");
				var loginSceneLink = new CustomLabel("LogInWithExistingAccountButton", "BoardingLoginOptionsPage");
				if (loginSceneLink.IsVisible) {
					useOldForgetPassword = false;
				}
				if (labelOldLogin.IsVisible) {
					useOldForgetPassword = true;
				}
			}
			Scenes.Login.LoginPage.ShouldBePushed = false;
			if (useOldForgetPassword) {
				App.Instance.MainContentPage.SetDetailPage(new Scenes.Login.LoginPage());
			}
			else {
				App.Instance.MainContentPage.SetDetailPage(new Scenes.LoginWithAccount.LoginWithAccountPage());
			}
			// The pop and the forgot-password display are awaited in sequence within one
			// main-thread callback. This ensures the pop has finished before the forgot-password
			// page is shown above the login page chosen here.
			Device.BeginInvokeOnMainThread(async () => {
				await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync(true);
				if (useOldForgetPassword) {
					await App.Instance.MainPage.Navigation.PushAsync(new ForgotPasswordPage());
				}
				else {
					App.Instance.ShowForgotPasswordPage(false);
				}
			});
		}

		/// <summary>
		/// Logged in: selects the visible messages item from the live App.Instance.MenuItems; if it
		/// is absent, nothing happens. Logged out: looks in the config menu and goes through login
		/// first. If no such item exists, the logged-out home is shown and popped to root instead.
		/// </summary>
		protected virtual void OnMessageAction() {
			if (App.Instance.IsLoginSuccess) {
				var item = App.Instance.MenuItems.FirstOrDefault(m => (m.Id == "menu_messages" && m.IsVisible));
				if (item != null) {
					var args = new SelectedItemChangedEventArgs(item);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
			}
			else {
				var item = App.Instance.appConfig.MenuItems.FirstOrDefault(menu => (menu.Id == "menu_messages" && menu.IsVisible));
				if (item != null) {
					App.Instance.GoToNewPageWithLoginPageFirst(item);
				}
				else {
					Device.BeginInvokeOnMainThread(async () => {
						await App.Instance.ShowHomeLoggedOutAsync();
						await ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.PopToRootAsync(true);
					});
				}
			}
		}

		protected virtual void OnAccountNotificationAction() {
			// Set before the login check, so it is raised on both paths, including a guest who is
			// sent to log in first.
			App.Instance.IsDirectToAccountNotification = true;
			if (App.Instance.IsLoginSuccess) {
				var item = App.Instance.MenuItems.FirstOrDefault(m => (m.Id == "menu_account" && m.IsVisible));
				if (item != null) {
					var args = new SelectedItemChangedEventArgs(item);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
			}
			else {
				// Guests are routed through the account tab item, matched by id only, with no
				// IsVisible filter.
				var item = App.Instance.TabBarItems.FirstOrDefault(menu => (menu.Id == "menu_account"));
				if (item != null) {
					App.Instance.GoToNewPageWithLoginPageFirst(item);
				}
			}
		}

		/// <summary>
		/// Same routing as OnAccountNotificationAction, but without setting the notification flag.
		/// </summary>
		protected virtual void OnMyAccountAction() {
			if (App.Instance.IsLoginSuccess) {
				var item = App.Instance.MenuItems.FirstOrDefault(m => (m.Id == "menu_account" && m.IsVisible));
				if (item != null) {
					var args = new SelectedItemChangedEventArgs(item);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
			}
			else {
				var item = App.Instance.TabBarItems.FirstOrDefault(menu => (menu.Id == "menu_account"));
				if (item != null) {
					App.Instance.GoToNewPageWithLoginPageFirst(item);
				}
			}
		}

		/// <summary>
		/// Logged-in users need a visible vouchers menu item; guests go through the vouchers tab
		/// item via login first.
		/// </summary>
		protected virtual void OnMyVoucherAction() {
			if (App.Instance.IsLoginSuccess) {
				var item = App.Instance.MenuItems.FirstOrDefault(m => (m.Id == "menu_vouchers" && m.IsVisible));
				if (item != null) {
					var args = new SelectedItemChangedEventArgs(item);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
			}
			else {
				var item = App.Instance.TabBarItems.FirstOrDefault(menu => (menu.Id == "menu_vouchers"));
				if (item != null) {
					App.Instance.GoToNewPageWithLoginPageFirst(item);
				}
			}
		}

		protected virtual void OnAllRewardsAction() {
			// The lookup uses the config menu list whatever the login state. Logging in is
			// required only when the item is not public.
			var rewardsMenuItem = App.Instance.appConfig.MenuItems.FirstOrDefault(m => (m.Id == "menu_redemption_catalogue" && m.IsVisible));
			if (rewardsMenuItem != null) {
				if (!App.Instance.IsLoginSuccess && !rewardsMenuItem.IsPublic) {
					//Login page is shown for public/guest member
					App.Instance.GoToNewPageWithLoginPageFirst(rewardsMenuItem);
					return;
				}
                var args = new SelectedItemChangedEventArgs(rewardsMenuItem);
                App.Instance.MainContentPage.OnItemSelected(null, args);
			}
		}

		/// <summary>
		/// Nothing happens for an empty code, for a null voucher, or when the fetch or page setup
		/// throws, because the exception is discarded. For a found voucher, the rewards catalogue
		/// is selected first, when visible, so the voucher detail page is pushed on top of it.
		/// </summary>
		protected virtual void OnRewardDetailAction(string voucherCode) {
            if (!string.IsNullOrEmpty(voucherCode)) {
                Device.BeginInvokeOnMainThread(async () => {
                    try {
                        var memberVoucher = await WalletService.GetMemberVoucherFromVoucherCode(voucherCode);
                        if (memberVoucher != null)
                        {
							var rewardsMenuItem = App.Instance.appConfig.MenuItems.FirstOrDefault(m => (m.Id == "menu_redemption_catalogue" && m.IsVisible));
							if (rewardsMenuItem != null) {
                                var args = new SelectedItemChangedEventArgs(rewardsMenuItem);
								App.Instance.MainContentPage.OnItemSelected(null, args);
							}
                            VoucherDetailPageV2 page = new VoucherDetailPageV2();
                            // Layout is awaited before the push, so the page is filled with the
                            // voucher data before it is shown.
                            await page.setupLayoutAsync(memberVoucher);
                            await App.Instance.MainPage.Navigation.PushAsync(page);
                        }
                    } catch (Exception) {
                    }
                });
            }
        }

		/// <summary>
		/// Opens the first news listing page. A guest is sent to log in first only when the item is
		/// not public.
		/// </summary>
		protected virtual void OnNewsAction() {
			var promotionPage = App.Instance.appConfig.MenuItems.FirstOrDefault(m => (m.Id == "menu_newslisting_page1" && m.IsVisible));
			if (promotionPage != null) {
				if (!App.Instance.IsLoginSuccess && !promotionPage.IsPublic) {
					//Login page is shown for public/guest member
					App.Instance.GoToNewPageWithLoginPageFirst(promotionPage);
					return;
				}
				var args = new SelectedItemChangedEventArgs(promotionPage);
				App.Instance.MainContentPage.OnItemSelected(null, args);
			}
		}

		/// <summary>
		/// With no store code, it opens the store listing, applying the public/login rule. With a
		/// code, it selects the listing and then pushes that store's detail page on top of it.
		/// </summary>
		protected virtual void OnFindUsAction(string storeCode) {
			if (string.IsNullOrEmpty(storeCode)) {
				var locationPage = App.Instance.appConfig.MenuItems.FirstOrDefault(m => (m.Id == "menu_stores" && m.IsVisible));
				if (locationPage != null) {
					if (!App.Instance.IsLoginSuccess && !locationPage.IsPublic) {
						//Login page is shown for public/guest member
						App.Instance.GoToNewPageWithLoginPageFirst(locationPage);
						return;
					}

					var args = new SelectedItemChangedEventArgs(locationPage);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
			}
			else {
				var pageFindUs = App.Instance.appConfig.MenuItems?.FirstOrDefault(m => (m.Id == "menu_stores" && m.IsVisible));
				if(pageFindUs != null) {
					Device.BeginInvokeOnMainThread(async () => {
						var args = new SelectedItemChangedEventArgs(pageFindUs);
						App.Instance.MainContentPage.OnItemSelected(null, args);
						// The store is fetched after the listing is selected. A null result leaves
						// only the listing shown.
						var storeDetail = await WalletService.GetStore(storeCode);
						if (storeDetail != null) {
							await App.Instance.MainPage.Navigation.PushAsync(new FindUsDetailPage(storeDetail));
						}
					});
				}
			}
		}
		/// <summary>
		/// An empty menu_id does nothing. An id with no visible custom menu item falls back to
		/// OnDefaultAction.
		/// </summary>
		protected virtual void OnWebViewAction(string menu_id, string url) {
			if (!string.IsNullOrEmpty(menu_id)) {
				var item = App.Instance.MenuItems.FirstOrDefault(m => (m.Id == menu_id && m.IsVisible && m.MenuType == MenuType.MENU_CUSTOM));
				if (item != null) {
					if (!string.IsNullOrEmpty(url)) {
						// The URL is written onto the menu item instance itself, so the override
						// remains set on that item after this call.
						item.CustomURL = url;
						item.IsOverrideURL = true;
					}
					var args = new SelectedItemChangedEventArgs(item);
					App.Instance.MainContentPage.OnItemSelected(null, args);
				}
				else {
					OnDefaultAction();
				}
			}
		}

		/// <summary>
		/// Opens the link inside the app on a WebViewPage; an empty path is ignored.
		/// </summary>
		protected virtual void OnUrlAction(string urlPath) {
            if (string.IsNullOrEmpty(urlPath)) {
                return;
            }
            Device.BeginInvokeOnMainThread(async () => {
                await App.Instance.MainPage.Navigation.PushAsync(new WebViewPage(urlPath, false));
            });
        }

        /// <summary>
        /// Opens the link in the external browser. Unlike OnUrlAction there is no empty check, and
        /// any exception from opening is discarded.
        /// </summary>
        protected virtual void OnUrlBrowserAction(string urlPath)
        {
            Device.BeginInvokeOnMainThread(async () => {
                try {
                    await Xamarin.Essentials.Browser.OpenAsync(urlPath, Xamarin.Essentials.BrowserLaunchMode.External);
                } catch (Exception) {
                }

            });
        }

        protected virtual void OnHomeTopMenuAction() {
			//Need to be implemented by child classes
        }

		/// <summary>
		/// Unlike OnRewardDetailAction, no menu page is selected first. The voucher page is pushed
		/// over the current page, and IsShowMenu is set only after the push completes. Fetch or
		/// setup failures are discarded.
		/// </summary>
		protected virtual void OnVoucherAction(string voucherCode) {
            if (string.IsNullOrEmpty(voucherCode)) {
                return;
            }
            Device.BeginInvokeOnMainThread(async () => {
                try {
                    var memberVoucher = await WalletService.GetMemberVoucherFromVoucherCode(voucherCode);
                    if (memberVoucher != null)
                    {
                        var page = new VoucherDetailPageV2();
                        await page.setupLayoutAsync(memberVoucher);
                        await App.Instance.MainPage.Navigation.PushAsync(page);
                        page.IsShowMenu = false;
                    }
                } catch (Exception) {
                }
            });
        }

		protected virtual void OnProfileAction() {
			//Go to profile page
			if (App.Instance.IsLoginSuccess) {
				// Logged-in users get the profile page pushed directly, with a new menu item built
				// from the profile id.
				App.Instance.MainContentPage.ShowPagePush(new Scenes.MyProfile.MyProfilePage(), new Models.MenuItem("menu_myProfile"));

			}
			else {
				// Set before routing a guest through login via the account tab item; if that item
				// is missing, only the flag changes.
				App.Instance.IsDirectToProfile = true;
				var item = App.Instance.TabBarItems.FirstOrDefault(menu => (menu.Id == "menu_account"));
				if (item != null) {
					App.Instance.GoToNewPageWithLoginPageFirst(item);
				}
			}
		}

		/// <summary>
		/// Opens the news and promotions page filtered by brand; an empty brand code is ignored.
		/// </summary>
		protected virtual void OnBrandNewsAction(string brandCode) {
			if (!string.IsNullOrEmpty(brandCode)) {
				App.Instance.OpenNewsPromotionsPage(brandCode);
			}
		}

		#region Handle OnActions
		/// <summary>
		/// To make sure App is already called before going to Actions handle, if not then push Login Page
		/// </summary>
		/// <param name="menuItem"></param>
		private void OnActionGlobal(Models.MenuItem menuItem) {
			// A null item is ignored. A guest opening a non-public item is sent to login first
			// with that item; otherwise the item is selected as if tapped in the menu.
			if (menuItem == null) {
				return;
			}
			if (!App.Instance.IsLoginSuccess && !menuItem.IsPublic) {
				App.Instance.GoToNewPageWithLoginPageFirst(menuItem);
				return;
			}
			var args = new SelectedItemChangedEventArgs(menuItem);
			App.Instance.MainContentPage.OnItemSelected(null, args);
		}

		/// <summary>
		/// Example: a menuID of "menu_myPoints" returns at once for any handler type. For other
		/// ids, External handlers and tab, bottom or cake items go through OnActionGlobal.
		/// Everything else is pushed with ShowPagePushFromActionHandler after the same login rule.
		/// </summary>
		protected virtual void OnMenuPageAction(string menuID, ActionHandlerType actionHandlerType) {
			if (string.IsNullOrEmpty(menuID) || actionHandlerType == ActionHandlerType.None) {
				return;
			}
			var cakeAndProfileMenu = new[] {
				"menu_myPoints", "menu_myTransactions", "menu_myBenifits",
				"menu_myProfile", "menu_myPref"
			};
			if (cakeAndProfileMenu.Contains(menuID)) {
				return;
			}

			// Takes the first config item with that id, with no IsVisible filter, unlike the other
			// lookups here.
			var menuItem = App.Instance.appConfig.MenuItems.Where(item => item.Id == menuID).FirstOrDefault();
			if (menuItem == null) {
				return;
			}
			var isTabItem = menuItem.IsBottomMenuItem || menuItem.IsCakeMenu || menuItem.IsTabItem;
			if (actionHandlerType == ActionHandlerType.External) {
				OnActionGlobal(menuItem);
			}
			else {
				if (isTabItem) {
					OnActionGlobal(menuItem);
				}
				else {
                    if (!App.Instance.IsLoginSuccess && !menuItem.IsPublic)
                    {
                        App.Instance.GoToNewPageWithLoginPageFirst(menuItem);
						return;
					}
					App.Instance.MainContentPage.ShowPagePushFromActionHandler(menuItem);
				}
			}
		}
		#endregion
	}
}
