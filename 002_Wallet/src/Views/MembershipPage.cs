/*
 * Shows the membership program details as HTML under a centred title label. When the page is
 * built, it uses the response already held in HtmlContentViewModel.MembershipDetailAndFaqContent,
 * or otherwise asks the view model to fetch it. GetMembershipDetailAndFaqContentFinish loads the
 * MembershipDetails HTML into the WebView. firstTimeLoad is set true whenever new HTML is assigned
 * and false as soon as the WebView starts any navigation.
 */
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Wallet.Utils;

namespace Wallet.Views
{
    internal class MembershipPage : HeaderBasePage<IHtmlContentView, HtmlContentViewModel>, IHtmlContentView
    {
        private WebView webView;
        private bool firstTimeLoad = true;

        protected override string pageId
        {
            get
            {
                return "MembershipPage";
            }
        }

        public override IHtmlContentView GetMvvmView()
        {
            return this;
        }

        public void OnNavigatedHandler(object sender, WebNavigatedEventArgs args)
        {
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            var label = new CustomLabel("TitleLabel", pageId)
            {
				HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            contentContainer.Children.Add(label);

            webView = new WebView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            webView.Navigated += OnNavigatedHandler;
            webView.Navigating += OnNavigatingHandler;

            contentContainer.Children.Add(webView);

            // A held response skips the request; this check has to come after webView is created
            // because GetMembershipDetailAndFaqContentFinish writes to it.
            if (HtmlContentViewModel.MembershipDetailAndFaqContent != null)
            {
                GetMembershipDetailAndFaqContentFinish(HtmlContentViewModel.MembershipDetailAndFaqContent);
            }
            else
            {
                viewModel.GetMembershipDetailAndFaqContent();
            }

            // Recorded each time the content container is built.
            TrackingManager.GetInstance().Access_MembershipProgramInfo();
        }

        private void OnNavigatingHandler(object sender, WebNavigatingEventArgs e)
        {
            firstTimeLoad = false;
        }

        public void GetMembershipDetailAndFaqContentFinish(GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent)
        {
            firstTimeLoad = true;
            // Only MembershipDetails is shown here; the MembershipFaq part of the same response is
            // what MembershipFAQPage displays.
            webView.Source = new HtmlWebViewSource
            {
                Html = MembershipDetailAndFaqContent.MembershipDetails.WrappedByFontFamilyDiv_WebView()
            };
        }

        public void ShowHtmlContent(string htmlContent)
        {
        }
    }
}
