/*
 * Composes a phone-number input out of a country-code column and a number column, each drawn over
 * a 1-unit underline. The code column shows "+code" and a dropdown arrow, and tapping either one
 * focuses CodePicker. The picker's selection callback refreshes that label, clears any error shown
 * for it and flags the profile as changed. The caption appears either as a row above the input,
 * split on '-' with "*" drawn in red, or as the entry's placeholder. Styling then changes
 * according to the classical-style flag, the package name and the theme name, in that order.
 */
using System;
using System.Collections.Generic;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using Wallet.Views.CustomLayout;

namespace Wallet.Views.Custom
{

    public class MobilePickerView : CustomStackLayout
    {

        /// <summary>
        /// Built with the selection callback below, so every selection change updates CodeLabel.
        /// </summary>
        public CustomMobileCodePicker CodePicker { get; set; }

        public CustomEntryEx MobileEntry { get; set; }

        public CustomLabel CodeLabel { get; set; }

        public CustomLabel MobileNumberLb { get; set; }

        /// <summary>
        /// Public so callers can restyle or hide the code column separately from the number column.
        /// </summary>
        public StackLayout MobileCodeStack { get; private set; }
        public StackLayout MobileNumberStack { get; private set; }

        private CustomStackLayout controlLayout;

        /// <summary>
        /// The inner row's Y relative to this view; it is 0 until the row exists and is meaningful
        /// only after layout.
        /// </summary>
        public double controlYPos
        {
            get
            {
                return controlLayout?.Y ?? 0;
            }
        }

        public MobilePickerView(string id = null, string mobileCodeCaption = null, string mobileNumberCaption = null, CustomErrorLayout errorLayout = null, Dictionary<string, IList<string>> data = null, bool showCaption = false,
            string pageId = null, string defaultKey = "") : base(id, pageId)
        {
            // A SelectedIndex of -1 means nothing is chosen, so the label is cleared instead of
            // showing a bare "+".
            Action<object> act = (sender) =>
            {
                if (CodePicker.SelectedIndex == -1)
                {
                    CodeLabel.Text = "";
                }
                else
                {
                    CodeLabel.Text = "+" + CodePicker.Value;
                }
                errorLayout?.HideErrorWithChange(CodeLabel);
                App.Instance.Profile_HasChange = true;
            };
            CodePicker = new CustomMobileCodePicker(act, null, mobileCodeCaption, data, defaultKey);
            // Shared by the label and the arrow, so disabling CodeLabel blocks taps on both. The
            // focus call is posted to the main thread.
            EventHandler tappedTappedEventHandler = (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (!CodeLabel.IsEnabled) return;
                    CodePicker.Focus();
                });
            };
            var tt = CodePicker.Value;
            CodeLabel = new CustomLabel(id + "_label", pageId, null, null)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(App.Instance.appConfig.ClassicalStyle ? 5 : 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                WidthRequest = 50.0d,
                Text = "+" + tt,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Overrides the initial text: with no selection the label is empty, otherwise it is
            // "+" followed by the value, for example "+44" for "44".
            if (CodePicker.SelectedIndex == -1)
            {
                CodeLabel.Text = "";
            }
            else
            {
                CodeLabel.Text = "+" + CodePicker.Value;
            }
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += tappedTappedEventHandler;
            CodeLabel.GestureRecognizers.Add(tapGesture);

            // "Mobile Number*" is used when no caption is given.
            MobileEntry = UserEntryCell.BuildEntry(string.IsNullOrEmpty(mobileNumberCaption) ? "Mobile Number*" : mobileNumberCaption, Keyboard.Telephone, $"{id}_entry", pageId);
            MobileEntry.Margin = 0;
            ControlId = id;
            PageId = pageId;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Spacing = 0;
            // Two specific package names get a 13-size caption and fully opaque underlines; all
            // others get 11 and 30% opacity.
            bool showCustomBorderLine = false;
            var packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                showCustomBorderLine = true;
            }
            CustomLabel mobileCaptionLabel = new CustomLabel($"{id}_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Fill,
                Text = mobileNumberCaption,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = showCustomBorderLine ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1)
            };
            // The caption is split on '-'. Each "*" piece adds a new red star label, and other
            // pieces set the text of the one caption label and add it. For example, "Mobile
            // Number-*" yields the caption followed by a red star.
            if (showCaption)
            {
                StackLayout temp = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                this.Children.Add(temp);
                var values = mobileNumberCaption.Split('-');
                foreach (var value in values)
                {
                    if (value.Equals("*"))
                    {
                        CustomLabel mobileCaptionLabel1 = new CustomLabel($"{id}_caption", pageId)
                        {
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(0, 0, 0, 5),
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*"
                        };
                        temp.Children.Add(mobileCaptionLabel1);
                    }
                    else
                    {
                        mobileCaptionLabel.Text = value;
                        temp.Children.Add(mobileCaptionLabel);
                    }
                }
            }
            else
            {
                // Without the caption row, the caption becomes the placeholder.
                MobileEntry.Placeholder = mobileNumberCaption;
            }

            var imageRes = new CustomImage()
            {
                WidthRequest = 28,
                HeightRequest = 28,
                Margin = new Thickness(0, 0, 10, 0),
                Source = ThemeHelper.ImageResourceForImageName("arrow_dropdown_blue.png")
            };
            // Reuses the label's recognizer so the arrow opens the picker too.
            imageRes.GestureRecognizers.Add(tapGesture);

            var codeStack = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            codeStack.Children.Add(CodeLabel);
            codeStack.Children.Add(imageRes);

            // Underline colour is taken from the caption label's text colour.
            var mobileCodeLine = new BoxView
            {
                Color = mobileCaptionLabel.TextColor,
                HeightRequest = 1,
                Opacity = showCustomBorderLine ? 1 : 0.3
            };

            MobileCodeStack = new StackLayout
            {
                Spacing = 0
            };

            MobileCodeStack.Children.Add(codeStack);
            MobileCodeStack.Children.Add(mobileCodeLine);

            // Starts hidden and empty, and shares the style id of CodeLabel.
            MobileNumberLb = new CustomLabel(id + "_label", pageId, null, null)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(App.Instance.appConfig.ClassicalStyle ? 5 : 0, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                WidthRequest = 50.0d,
                Text = "",
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            var mobileNumberLine = new BoxView
            {
                Color =  mobileCaptionLabel.TextColor,
                HeightRequest = 1,
                Opacity = showCustomBorderLine ? 1 : 0.3
            };

            MobileNumberStack = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            var mobileNumberHbox = MobileNumberStack;
            mobileNumberHbox.Children.Add(MobileEntry);
            mobileNumberHbox.Children.Add(MobileNumberLb);
            mobileNumberHbox.Children.Add(mobileNumberLine);

            MobileEntry.BackgroundColor = Color.White;
            // One theme name adds inner padding to the code label and the entry.
            if (App.Instance.appConfig.ThemeName.Equals("ALTEMEX"))
            {
                CodeLabel.Padding = new Thickness(5, 0);
                MobileEntry.LeftPadding = 15;
            }
            controlLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0)
            };
            controlLayout.Children.Add(MobileCodeStack);
            controlLayout.Children.Add(mobileNumberHbox);
            this.Children.Add(controlLayout);

            // Classical style swaps the underlines for grey borders and fixes both columns and the
            // entry at a height of 40.
            if (App.Instance.appConfig.ClassicalStyle)
            {
                mobileCodeLine.IsVisible = false;
                mobileNumberLine.IsVisible = false;
                MobileCodeStack.BackgroundColor = Color.White;
                MobileNumberStack.BackgroundColor = Color.White;
                MobileCodeStack.HeightRequest = 40;
                MobileNumberStack.HeightRequest = 40;
                MobileEntry.HeightRequest = 40;
                codeStack.Effects.Add(new BorderColorEffect { Color = Color.FromHex("#dbdbdb"), BorderWidth = 1 }); ;
                MobileEntry.Effects.Add(new BorderColorEffect { Color = Color.FromHex("#dbdbdb"), BorderWidth = 1 });
            }

            // This runs last, so it overrides every background colour set earlier, including those
            // in the classical block. Only the "dalviLix" theme gets #FFFBF5 in place of white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                this.MobileCodeStack.BackgroundColor = Color.White;
                this.MobileNumberStack.BackgroundColor = Color.White;
                codeStack.BackgroundColor = Color.White;
                this.MobileEntry.BackgroundColor = Color.White;

            }
            else
            {
                this.MobileCodeStack.BackgroundColor = Color.FromHex("#FFFBF5");
                this.MobileNumberStack.BackgroundColor = Color.FromHex("#FFFBF5");
                codeStack.BackgroundColor = Color.FromHex("#FFFBF5");
                this.MobileEntry.BackgroundColor = Color.FromHex("#FFFBF5");
            }
        }
    }
}
