/*
 * Shows a centred title label above a WebView for the current menu item, and fills the WebView
 * with HTML that the view model fetches for that item. BuildContentContainer adds the label and
 * the WebView, then requests content by MenuItem.Id. ShowHtmlContent later sets the returned
 * markup as the WebView's source. OnAppearing records page and menu access for analytics.
 */
using Xamarin.Forms;
using Wallet.Helpers;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Models.Network.Responses;
using Wallet.Utils;

namespace Wallet.Views
{
	class HtmlContentPage : HeaderBasePage<IHtmlContentView, HtmlContentViewModel>, IHtmlContentView
	{
		protected override string pageId
		{
			get
			{
				return "HtmlContentPage";
			}
		}

		WebView webView;

		bool firstTimeLoad = true;
		public HtmlContentPage() : base()
		{
			
		}

		public override IHtmlContentView GetMvvmView()
		{
			return this;
		}
		public void OnNavigatedHandler(object sender, WebNavigatedEventArgs args)
		{
		}

        protected override void OnAppearing()
        {
            if (MenuItem != null)
            {
                // Both trackers get the menu item's name, and nothing is recorded when MenuItem is
                // null.
                MyAnalyticsManager.TrackingCustomPage(pageId, MenuItem.Name);
                TrackingManager.GetInstance().Access_CustomHTMLMenu(MenuItem.Name);
            }
        }

        protected override void BuildContentContainer()
		{
			base.BuildContentContainer();

			contentContainer.ControlId = "ContentContainer";
			contentContainer.PageId = pageId;

			ThemeHelper.ApplyTheme(contentContainer);

            // MenuItem is dereferenced here and in the content request without a null check, so it
            // must be set before this method runs.
            CustomLabel customLabel = new CustomLabel("TitleLabel", pageId)
            {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center,               
                Text = MenuItem.Name
            };


			contentContainer.Children.Add(customLabel);

			webView = new WebView()
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
			webView.Navigated += OnNavigatedHandler;
			webView.Navigating += OnNavigatingHandler;

			contentContainer.Children.Add(webView);
			// The request is made after webView exists because ShowHtmlContent writes straight to
			// webView.
			viewModel.GetHtmlContentFromMenuID(MenuItem.Id);
		}

		void OnNavigatingHandler(object sender, WebNavigatingEventArgs e)
		{
			firstTimeLoad = false;
		}


		public void GetMembershipDetailAndFaqContentFinish(GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent)
		{}

		public void ShowHtmlContent(string htmlContent)
		{
			firstTimeLoad = true;
			// Null or empty content leaves whatever source the WebView already has.
			if (string.IsNullOrEmpty(htmlContent))
				return;
			webView.Source = new HtmlWebViewSource() { Html = htmlContent.WrappedByFontFamilyDiv_WebView() };
		}

	}
}
