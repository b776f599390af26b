/*
 * Backs the member's account screen through an IMyAccountView. Each tap handler first checks
 * network connectivity and then opens a page through App.Instance.MainContentPage or asks the view
 * to act. Four link handlers read a URL and an "open in app" flag from page-configured labels,
 * then open the URL either in a WebViewPage or in the external browser. LoadUserInfoAsync fetches
 * member info and then checks the profile language. FinishLoadData stores the summary, points and
 * chances in AppSettings and tells the view to display them. Load failures are reported through
 * App.Instance.ExceptionReportModel, and null is returned in their place.
 */
using System.Collections.Generic;
using System.Net.Http;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.Scenes.MyBenifits;
using Wallet.Scenes.MyPoints;
using Wallet.Scenes.MyPreferences;
using Wallet.Scenes.MyProfile;
using Wallet.Scenes.MyTransactions;
using Wallet.Scenes.StoredValueAccountDetail;
using Wallet.ViewModels;
using Wallet.Views;
using Xamarin.Forms;
using MenuItem = Wallet.Models.MenuItem;
using Wallet.Helpers;
using Plugin.SimpleLogger;
using Wallet.Models.Network.Responses;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Views.Custom;
using Xamarin.Essentials;

namespace Wallet.Scenes.MyAccount
{
	public class MyAccountViewModel : HeaderBasePageViewModel<IMyAccountView>
	{
		/// <summary>
		/// Filled by FinishLoadData from the last successful member-info result.
		/// </summary>
		MembershipSummary membershipSummary;
		/// <summary>
		/// Written only by CheckProfileLanguageAsync. PreloadProfileInfoAsync uses a local variable
		/// of the same name and leaves this field unchanged.
		/// </summary>
		private ProfileResponse profileInfo;
		public IList<PointExpiry> PointExpiries { get; set; }
		public PointExpiry NearestPointExpiry
		{
			get
			{
				// First throws on an empty list, so callers need PointExpiries to hold at least
				// one entry. AppSettings.NearestPointExpiry uses FirstOrDefault instead and
				// becomes null in that case.
				return PointExpiries.First();
			}
		}

		public override void PointGroupPressed()
		{
			View.ShowAccountSummary();
		}

		public void HandleMyPointsTap()
		{
			// Every handler in this class returns silently when there is no connectivity.
			// WalletService.CheckNetworkConnectivity is trusted to inform the user.
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMenuChildPage(new MyPointsPage(), new MenuItem("menu_myPoints"));
		}

		public void HandleMyRewardsTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.ShowVoucherListPage();
		}

		public void HandleMyPurchasesTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMenuChildPage(new MyTransactionsPage(), new MenuItem("menu_myTransactions"));
		}

		public void HandleStoredValueAccountTap(MemberStoredValueAccount data)
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			// The stored value account detail page is opened under the transactions menu item.
			App.Instance.MainContentPage.ShowMenuChildPage(new StoredValueAccountDetailPage(data), new MenuItem("menu_myTransactions"));
		}

		public void HandleMyMessagesTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMessagePage(new MessageInboxPage(), new MenuItem("menu_messages"));
		}

		public void HandleMyBenifitTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMenuChildPage(new MyBenifitsPage(), new MenuItem("menu_myBenifits"));
		}

		public void HandleMyProfileTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMenuChildPage(new MyProfilePage(), new MenuItem("menu_myProfile"));
		}

		public void HandleMyPrefTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			App.Instance.MainContentPage.ShowMenuChildPage(new MyPreferencesPage(), new MenuItem("menu_myPref"));
		}

		public void HandleContactUsTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			var page = new FeedBackPage();
			// The style is applied before the page is pushed.
			page.ShowNewStyle();
			App.Instance.MainContentPage.ShowMenuChildPage(page, new MenuItem("menu_feedback"));
		}

		/// <summary>
		/// The URL comes from the AboutMembershipURL label's text. The visibility of the
		/// OpenAboutMembershipInApp label chooses an in-app WebViewPage over the external browser.
		/// An empty URL does nothing.
		/// </summary>
		public async Task HandleAboutMembershipTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			var openAboutMembershipInAppLbl = new CustomLabel("OpenAboutMembershipInApp", View.PageId);
			var aboutmembershipPageURL = new CustomLabel("AboutMembershipURL", View.PageId);

			if (!string.IsNullOrEmpty(aboutmembershipPageURL?.Text))
			{
				if (openAboutMembershipInAppLbl.IsVisible)
				{
					var titlePage = new CustomLabel("MembershipInfoLabel", View.PageId);

					var redeemForm = new WebViewPage(aboutmembershipPageURL.Text);
					redeemForm.ShowLogo(false);
					App.Instance.MainContentPage.ShowMenuChildPage(redeemForm, new MenuItem("menu_webViewPage"));
				}
				else
				{
					// Opens the URL in the system browser, outside the app.
					await Browser.OpenAsync(aboutmembershipPageURL.Text, BrowserLaunchMode.External);
				}
			}
			
		}

		/// <summary>
		/// Follows the same pattern as HandleAboutMembershipTap, using the TierBenifit labels.
		/// </summary>
		public async Task HandleTierBenifitTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			var openTierBenifitInAppLbl = new CustomLabel("OpenTierBenifitInApp", View.PageId);
			var TierBenifitPageURL = new CustomLabel("TierBenifitURL", View.PageId);

			if (!string.IsNullOrEmpty(TierBenifitPageURL?.Text))
			{
				if (openTierBenifitInAppLbl.IsVisible)
				{
					var titlePage = new CustomLabel("TierBenifitLabel", View.PageId);

					var redeemForm = new WebViewPage(TierBenifitPageURL.Text);
					redeemForm.ShowLogo(false);
					App.Instance.MainContentPage.ShowMenuChildPage(redeemForm, new MenuItem("menu_webViewPage"));
				}
				else
				{
					await Browser.OpenAsync(TierBenifitPageURL.Text, BrowserLaunchMode.External);
				}
			}
		}

		/// <summary>
		/// Same pattern, using the FAQURL and OpenFAQInApp labels.
		/// </summary>
		public async Task HandleFAQTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			var openFAQAppLbl = new CustomLabel("OpenFAQInApp", View.PageId);
			var FAQPageTitle = new CustomLabel("FAQURL", View.PageId);
			if (!string.IsNullOrEmpty(FAQPageTitle?.Text))
			{
				if (openFAQAppLbl.IsVisible)
				{
					var titlePage = new CustomLabel("FAQLabel", View.PageId);

					var redeemForm = new WebViewPage(FAQPageTitle.Text);
					redeemForm.ShowLogo(false);
					App.Instance.MainContentPage.ShowMenuChildPage(redeemForm, new MenuItem("menu_webViewPage"));
				}
				else
				{
					await Browser.OpenAsync(FAQPageTitle.Text, BrowserLaunchMode.External);
				}
			}
		}

		/// <summary>
		/// Same pattern, using the PrivacyPolicy labels.
		/// </summary>
		public async Task HandlePrivacyPolicyTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			var openPrivacyPolicyInAppLbl = new CustomLabel("OpenPrivacyPolicyInApp", View.PageId);
			var privacyPolicyPageTitle = new CustomLabel("PrivacyPolicyURL", View.PageId);
			
			if(!string.IsNullOrEmpty(privacyPolicyPageTitle?.Text))
			{
				if (openPrivacyPolicyInAppLbl.IsVisible)
				{
					var titlePage = new CustomLabel("PrivacyPolicyLabel", View.PageId);

					var redeemForm = new WebViewPage(privacyPolicyPageTitle.Text);
					redeemForm.ShowLogo(false);
					App.Instance.MainContentPage.ShowMenuChildPage(redeemForm, new MenuItem("menu_webViewPage"));
				}
				else
				{
					await Browser.OpenAsync(privacyPolicyPageTitle.Text, BrowserLaunchMode.External);
				}
			}
		}

		/// <summary>
		/// Same pattern, using the TermsOfUse labels.
		/// </summary>
		public async Task HandleTermsOfUseTap()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}
			var openTermsOfUseInAppLbl = new CustomLabel("OpenTermsOfUseInApp", View.PageId);
			var termsOfUsePageTitle = new CustomLabel("TermsOfUseURL", View.PageId);
			if (!string.IsNullOrEmpty(termsOfUsePageTitle?.Text))
			{
				if (openTermsOfUseInAppLbl.IsVisible)
				{
					var titlePage = new CustomLabel("TermsOfUseLabel", View.PageId);

					var redeemForm = new WebViewPage(termsOfUsePageTitle.Text);
					redeemForm.ShowLogo(false);
					App.Instance.MainContentPage.ShowMenuChildPage(redeemForm, new MenuItem("menu_webViewPage"));
				}
				else
				{
					await Browser.OpenAsync(termsOfUsePageTitle.Text, BrowserLaunchMode.External);
				}
			}
		}

		public void HandleLogOut()
		{
			if (!WalletService.CheckNetworkConnectivity())
			{
				return;
			}

			// Logout needs connectivity. The view itself shows the confirmation popup.
			View.ShowLogoutPopup();
		}

		/// <summary>
		/// A null list is treated as missing account data: the view shows the MyAccountNoData error
		/// and a warning is logged.
		/// </summary>
		public void FinisLoadBenefit(IList<BenifitModel> benefitItems)
		{
			if (benefitItems != null)
			{
				View.DisplayBenefitInfo(benefitItems);
				View.ShowLoadingScreen(false);
			}
			else
			{
				View.ShowLoadingScreen(false);

				View.DisplayLoadError(Errors.MyAccountNoData());
				CrossSimpleLogger.Current.Warning(Message.MyAccountNoData);
			}
		}

		public void FinishLoadData(MemberInfoResponse result)
		{
			if (result != null)
			{
				membershipSummary = result.MembershipSummary;
				// Null-conditional, so a result without a MembershipSummary leaves PointExpiries
				// null.
				PointExpiries = result.MembershipSummary?.PointExpiries;
				// A missing summary or account summary falls back to 0, so UserPoints becomes 0
				// rather than keeping its earlier value.
				AppSettings.Instance.UserPoints = result?.MembershipSummary?.AccountSummary?.balance ?? 0;
				AppSettings.Instance.UserChances = result?.MembershipSummary?.ChanceSummary?.Balance ?? 0;
				AppSettings.Instance.NearestPointExpiry = result?.MembershipSummary?.PointExpiries?.FirstOrDefault();
				// The view receives the whole response, not only the fields cached above.
				View.DisplayUserInfo(result);
				View.ShowLoadingScreen(false);
			}
			else
			{
				View.ShowLoadingScreen(false);

				View.DisplayLoadError(Errors.InvalidMembership());
				CrossSimpleLogger.Current.Warning("Invalid Membership");
			}
		}

		/// <summary>
		/// On any exception the failure is reported, the loading screen is hidden, the error is
		/// logged, and null is returned.
		/// </summary>
		public async Task<GetMessagesResponse> LoadMessages(string loadingMessage = "Loading data...")
		{
			try
			{
				var result = await WalletService.GetMessages();
				return result;
			}
			catch (System.Exception exception)
			{
				// Handle general exception
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
				View.ShowLoadingScreen(false);

				CrossSimpleLogger.Current.Error("General exception: " + exception.ToString(), exception);
			}

			return null;
		}
		/// <summary>
		/// The loading screen is hidden before the language check. This lets the reload popup from
		/// CheckProfileLanguageAsync show before the caller binds the result.
		/// </summary>
		public async Task<MemberInfoResponse> LoadUserInfoAsync(string loadingMessage = "Loading data...")
		{
			try
			{
				var result = await WalletService.GetMemberInfo();
				View.ShowLoadingScreen(false);
				await CheckProfileLanguageAsync();
				return result;
			}
			catch (System.Exception exception)
			{
				// Handle general exception
				App.Instance.ExceptionReportModel.StackTrace = exception.StackTrace;
				App.Instance.ExceptionReportModel.ExceptionMessage = exception.Message;
				App.Instance.SendExceptionReport();
				View.ShowLoadingScreen(false);

				CrossSimpleLogger.Current.Error("General exception: " + exception.ToString(), exception);
			}

			return null;
		}

		/// <summary>
		/// Fetches the profile so it is cached before it is needed. Failures are ignored, and any
		/// earlier cache entry stays in place.
		/// </summary>
		public async Task PreloadProfileInfoAsync()
		{
			ProfileResponse profileInfo = null;
			try
			{
				// Demo and LANRERO use the demo endpoint, Customize and CYLEBEX the customized one, and
				// all other types the standard one. This mapping is repeated in
				// CheckProfileLanguageAsync and has to stay identical there.
				switch (App.Instance.ProfileFormType)
				{
					case ProfileFormStatus.Standard:
						profileInfo = await WalletService.GetProfileInfo();
						break;
					case ProfileFormStatus.Customize:
						profileInfo = await WalletService.GetCustomizeProfileInfo();
						break;
					case ProfileFormStatus.Demo:
						profileInfo = await WalletService.GetDemoProfileInfo();
						break;
					case ProfileFormStatus.LANRERO:
						profileInfo = await WalletService.GetDemoProfileInfo();
						break;
					case ProfileFormStatus.CYLEBEX:
						profileInfo = await WalletService.GetCustomizeProfileInfo();
						break;
					default:
						profileInfo = await WalletService.GetProfileInfo();
						break;
				}
			}
			catch (System.Exception)
			{
				// handle silently
			}

			// Only a non-null profile is cached, so a failed fetch cannot overwrite the
			// "ProfileInfo" entry with null.
			if (profileInfo != null)
			{
				"ProfileInfo".CacheToMemWithKey(profileInfo);
			}
		}

		private async Task CheckProfileLanguageAsync()
		{
			// Reset so a profile from an earlier call is never compared against the current
			// language when this fetch fails.
			profileInfo = null;
			try
			{
				switch (App.Instance.ProfileFormType)
				{
					case ProfileFormStatus.Standard:
						profileInfo = await WalletService.GetProfileInfo();
						break;
					case ProfileFormStatus.Customize:
						profileInfo = await WalletService.GetCustomizeProfileInfo();
						break;
					case ProfileFormStatus.Demo:
						profileInfo = await WalletService.GetDemoProfileInfo();
						break;
					case ProfileFormStatus.LANRERO:
						profileInfo = await WalletService.GetDemoProfileInfo();
						break;
					case ProfileFormStatus.CYLEBEX:
						profileInfo = await WalletService.GetCustomizeProfileInfo();
						break;
					default:
						profileInfo = await WalletService.GetProfileInfo();
						break;
				}

			}
			catch (System.Exception)
			{
				// handle silently
			}

			if (profileInfo != null)
			{
				"ProfileInfo".CacheToMemWithKey(profileInfo);
			}

			// A popup appears only when the profile has a language that differs from the app's.
			// For example, "fr" in the profile against "en" in the app prompts; an empty or
			// matching value does not.
			if (!string.IsNullOrEmpty(profileInfo?.LanguagePreference) && !profileInfo.LanguagePreference.Equals(AppSettings.Instance.CurrentLanguageCode))
			{
				// The OK button, labelled ReloadLater, does nothing. The cancel button, labelled
				// ReloadNow, stores the profile language and reloads the app.
				View.ShowPopupMessage(Helpers.Message.Notice + "\n" + Helpers.Message.ReloadAppConfirm1, () => { }, () =>
				{
					AppSettings.Instance.CurrentLanguageCode = profileInfo.LanguagePreference;
					App.Instance.ReloadApp();
				}, Helpers.Message.ReloadLater, Helpers.Message.ReloadNow);
			}
		}
	}
}
