/*
 * Builds a page that shows the user's personal referral code, a description and an image, all
 * filled from content fetched through InviteFriendViewModel. BuildContentContainer creates the
 * title and an empty scrollable stack, then queues the fetch. The view model later calls
 * SetUpLayout, which adds the text and image views to that stack. Tapping the code copies it to
 * the clipboard and confirms in a popup.
 */
using System;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Scenes.InviteFriend
{
    public class InviteFriendPage : HeaderBasePage<IInviteFriendView, InviteFriendViewModel>, IInviteFriendView
    {
        /// <summary>
        /// Scrollable stack that createText and createImage append to; it is created in
        /// BuildContentContainer before the fetch is queued, so it exists when SetUpLayout runs.
        /// </summary>
        StackLayout layout;
        /// <summary>
        /// Latest fetched content, kept so createText and createImage can read it after SetUpLayout
        /// stores it.
        /// </summary>
        InviteFriendContentResponse data;

        protected override String pageId
        {
            get
            {
                return "InviteFriendPage";
            }
        }

        public override IInviteFriendView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            // The base runs first so contentContainer exists before it is themed and filled below.
            base.BuildContentContainer();

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            BuildTopTitle();

            layout = new StackLayout()
            {
                BackgroundColor = contentContainer.BackgroundColor,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(marginVal, marginVal),
                Spacing = 15.0
            };

            ScrollView scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollView.Content = layout;
            contentContainer.Children.Add(scrollView);

            TrackingManager.GetInstance().Access_InviteFriend();

            // Posting the fetch lets BuildContentContainer return before loading starts; the
            // awaited call ends in SetUpLayout.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await viewModel.GetInviteFriendContent();
            });
        }

        /// <summary>
        /// Called by the view model with the fetch result, which is null when the request threw.
        /// Null shows an error popup and adds nothing. Otherwise the text views are added before
        /// the image.
        /// </summary>
        public void SetUpLayout(InviteFriendContentResponse data)
        {
            if (data == null)
            {
                ShowPopupMessage("Unspecified error with status code: (404) - NotFound");
                return;
            }
            this.data = data;

            createText();
            createImage();
        }

        private void createText()
        {
            CustomLabel lbInviteFriendCaption = new CustomLabel("ReferralCodeCaption", pageId)
            {
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5),
                FontSize = 20.0
            };
            layout.Children.Add(lbInviteFriendCaption);

            // A null code shows as an empty label, which the tap handler below then ignores.
            CustomLabel lbRefferalCode = new CustomLabel()
            {
                Text = data.PersonalCode ?? "",
                TextColor = Color.Gray,
                FontSize = 60.0,
                FontFamily = "OpenSans-SemiBold".DeviceFontFamilyValue(),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 5)
            };
            layout.Children.Add(lbRefferalCode);

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // On tap, a non-empty code is copied and the popup shows the themed "CopyLabel" text
            // followed by the code.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                await TapManager.GetInstance().AllowOneAsync(async () =>
                {
                    var text = lbRefferalCode.Text;
                    if (!text.IsNullOrEmpty())
                    {
                        await Clipboard.SetTextAsync(text);

                        CustomLabel l = new CustomLabel("CopyLabel", pageId);

                        text = l?.Text + text;
                        ShowPopupMessage(text);
                    }
                });
            };
            lbRefferalCode.GestureRecognizers.Add(tapGestureRecognizer);


            CustomHtmlLabel lbInviteFriendDescription = new CustomHtmlLabel
            {
                Text = data.Description,
                TextColor = Color.Gray,
                Margin = new Thickness(0, 5)
            };
            layout.Children.Add(lbInviteFriendDescription);
        }

        /// <summary>
        /// Sizes the image from the screen width and an aspect ratio read from themed text, then
        /// centres it in an absolute layout of the same height.
        /// </summary>
        private void createImage()
        {
            double widthscreen = App.Instance.MainPageWidth;
            double heightscreen = App.Instance.MainPageHeight;

            CustomLabel k = new CustomLabel("ImageDisplayWithRatioAspect", pageId);
            // The default ratio of 1.5 stays when the themed text is empty or does not parse.
            float ratioSizeImage = 1.5f;
            if (!string.IsNullOrEmpty(k.Text))
            {
                try
                {
                    // The themed text is read with the invariant culture (a dot separator).
                    ratioSizeImage = float.Parse(k.Text, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                }
            }

            // Height is the width minus both side margins, divided by the ratio and truncated.
            // Example: width 375 and margin 10 give (375 - 20) / 1.5 = 236.67, so 236.
            var heightImage = (int)((((int)widthscreen) - 2 * marginVal) / ratioSizeImage);
            var absoluteLayout = new AbsoluteLayout
            {
                WidthRequest = layout.Width,
                HeightRequest = heightImage,
                Margin = new Thickness(0, 0, 0, marginVal)
            };
            layout.Children.Add(absoluteLayout);

            var imageContent = new CachedImage
            {
                WidthRequest = layout.Width,
                HeightRequest = heightImage,
                Aspect = Aspect.Fill,
                Source = data.ImageUrl
            };
            // With all flags proportional, this rectangle fills the absolute layout and centres
            // the image in it.
            absoluteLayout.Children.Add(imageContent, new Rectangle(0.5, 0.5, 1.0, 1.0), AbsoluteLayoutFlags.All);
        }

        private void BuildTopTitle()
        {
            contentContainer.Children.Add(LayoutHelper.CreateTopTitleLabel(pageId));
        }

        /// <summary>
        /// Side margin shared by the stack and the image-height calculation.
        /// </summary>
        int marginVal = 10;
    }
}
