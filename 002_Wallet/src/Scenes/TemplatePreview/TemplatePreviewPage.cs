/*
 * Shows a preview in one of two forms, depending on which property the view model sets. Setting
 * Source adds a web view on first use and loads the source into it. Setting SmsTemplateContent
 * builds, on first use, a phone image with a grey message frame and puts the text in that frame's
 * label. BuildContentContainer adds only the title and a white background.
 */
using System;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Forms;
namespace Wallet.Scenes.TemplatePreview
{
    public class TemplatePreviewPage : HeaderBasePage<ITemplatePreviewView, TemplatePreviewViewModel>, ITemplatePreviewView
    {
        WebView WebViewContent { get; set; }

        protected override String pageId
        {
            get
            {
                return "TemplatePreviewPage";
            }
        }

        string smsTemplateContent;
        public string SmsTemplateContent
        {
            set
            {
                // The preview is built only while no text has been stored yet. The label must
                // exist before its Text is set two lines down.
                if (string.IsNullOrEmpty(smsTemplateContent))
                {
                    BuildSMSPreview();
                }
                smsTemplateContent = value;
                smsTemplateContentLabel.Text = value;
            }
        }

        public WebViewSource Source
        {
            set
            {
                // Created on first assignment, and every later assignment reuses the same web
                // view.
                if (WebViewContent == null)
                {
                    BuildWebview();
                }
                WebViewContent.Source = value;
            }
        }

        public override ITemplatePreviewView GetMvvmView()
        {
            return this;
        }

        private void BuildWebview()
        {
            WebViewContent = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            contentContainer.Children.Add(WebViewContent);
        }

        Label smsTemplateContentLabel;
        private void BuildSMSPreview()
        {
            CustomAbsoluteLayout backgroundLayout = new CustomAbsoluteLayout
            {
                BackgroundColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var backgroundImage = new CustomImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit
            };
            backgroundImage.Source = ThemeHelper.ImageResourceForImageName("img_iphone.png");
            // The phone image is sized proportionally to fill the black background layout.
            backgroundLayout.Children.Add(backgroundImage, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.SizeProportional);

            smsTemplateContentLabel = new Label
            {
                WidthRequest = 200
            };

            CustomFrame frameView = new CustomFrame
            {
                HasShadow = false,
                MinimumWidthRequest = 300,
                MinimumHeightRequest = 200,
                BackgroundColor = Color.LightGray,
                Content = new StackLayout
                {
                    Children = { smsTemplateContentLabel }
                }
            };

            // Only Y is proportional, so the frame sits 40 units from the left and is vertically
            // centred, sized to its content.
            backgroundLayout.Children.Add(frameView, new Rectangle(40, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.YProportional);

            contentContainer.Children.Add(backgroundLayout);
        }

        protected override void BuildContentContainer()
        {
            contentContainer.Children.Add(LayoutHelper.CreateTopTitleLabel(pageId));
            BackgroundColor = Color.White;
        }
    }
}
