/*
 * Shows membership FAQ HTML in a WebView that fills the content area, with the tab bar hidden and
 * a white background. HTML arrives through the HtmlContent setter or through
 * GetMembershipDetailAndFaqContentFinish. Each wraps it with the font-family helper before
 * assigning a new HtmlWebViewSource.
 */
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using CarouselView.FormsPlugin.Abstractions;
using FFImageLoading.Forms;
using XLabs.Forms.Controls;
using Xamarin.Forms;

namespace Wallet.Views
{
    internal class MembershipFAQPage : HeaderBasePage<IHtmlContentView, HtmlContentViewModel>, IHtmlContentView
    {
        private WebView WebViewContent { get; set; }

        /// <summary>
        /// Write-only; BuildContentContainer must have created WebViewContent before a value is
        /// set.
        /// </summary>
        public string HtmlContent
        {
            set {
                WebViewContent.Source = new HtmlWebViewSource
                {
                    Html = value.WrappedByFontFamilyDiv_WebView()
                };
            }
        }

        public override IHtmlContentView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            ShouldShowTabBar = false;
            BackgroundColor = Color.White;

            WebViewContent = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            contentContainer.Children.Add(WebViewContent);
        }

        /// <summary>
        /// Only the MembershipFaq part of the response is shown here.
        /// </summary>
        public void GetMembershipDetailAndFaqContentFinish(GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent)
        {
            WebViewContent.Source = new HtmlWebViewSource
            {
                Html = MembershipDetailAndFaqContent.MembershipFaq.WrappedByFontFamilyDiv_WebView()
            };
        }

        public void ShowHtmlContent(string htmlContent)
        {
        }
    }
}
