/*
 * Shows HTML content in a WebView that fills the page under a header whose app icon is hidden. The
 * content arrives through the HtmlContent setter, which wraps it in a font-family div before
 * loading it.
 */
using System;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Xamarin.Forms;

namespace Wallet.Views
{
    class TermAndConditionPage : HeaderBasePage<IHtmlContentView, HtmlContentViewModel>, IHtmlContentView
    {
        private WebView webView;
        public string HtmlContent
        {
            set
            {
                // webView is created in BuildContentContainer, so it must run before HtmlContent
                // is set.
                webView.Source = new HtmlWebViewSource
                {
                    Html = WalletExtension.WrappedByFontFamilyDiv_WebView(value)
                };
            }
        }

        public void GetMembershipDetailAndFaqContentFinish(GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent)
        {
        }

        public override IHtmlContentView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            headerBarLayout.imgIconApp.IsVisible = false;
            webView = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            contentContainer.Children.Add(webView);
        }

        public void ShowHtmlContent(String htmlContent)
        {
        }
    }
}
