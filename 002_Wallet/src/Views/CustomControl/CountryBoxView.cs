/*
 * Builds a captioned country field: a row with the current choice and a dropdown arrow, a
 * CustomCountryPicker under it, and a thin underline. Tapping the arrow or the field focuses the
 * picker. A selection updates the row text, hides this field's error, passes the picker value to
 * the action callback and flags the profile as changed. Font size, line opacity, background colour
 * and a bordered classic look depend on the package name, the theme name and the ClassicalStyle
 * setting.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Wallet.Helpers;
using Wallet.Utils;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Xamarin.Forms;

namespace Wallet.Views.CustomControl
{
    public class CountryBoxView : CustomStackLayout
    {
        /// <summary>
        /// Created in the constructor; the properties below read it directly.
        /// </summary>
        public CustomCountryPicker SourcePicker;
        public string PickerValue
        {
            get
            {
                return SourcePicker.Value;
            }
        }

        public string PickerText
        {
            get
            {
                return SourcePicker.SelectedItem.ToString();
            }
        }

        public string PickerCountryNameSelected
        {
            set
            {
                SourcePicker.CountryNameSelected = value;
            }
        }

        /// <summary>
        /// Adds this view's Y to the label's Y within its own parent row, so view Y 200 and label Y
        /// 12 give 212; a null label counts as 0.
        /// </summary>
        public double ControlYPos
        {
            get
            {
                return this.Y + (LblCountry?.Y ?? 0);
            }
        }

        public Action ActSelectedCountry;
        public CustomLabel LblCountry;
        public CustomStackLayout ControlLayout;
        public CountryBoxView(string id = null, string pageId = null,
            CustomErrorLayout errorLayout = null,
            Dictionary<string, IList<string>> data = null,
            bool showCaption = false,
            string caption = null,
            bool isRequired = true,
            Action<string> action = null)
            : base(id, pageId)
        {
            // These two package names set larger caption text (13 instead of 11) and a fully
            // opaque underline.
            bool isCSMY = false;
            var packageName = Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isCSMY = true;
            }
            if (SourcePicker == null)
            {
                // Index 0 is the placeholder row: text containing "Select" shows just "Select",
                // and any other text is shown as it is. Other indices show the picker's Text.
                // LblCountry is assigned further down, which works because the handler runs only
                // on later selections.
                SourcePicker = new CustomCountryPicker(caption, data, (sender, e) => {
                    if (SourcePicker.SelectedIndex == 0)
                    {
                        string selectTitle = SourcePicker.SelectedItem.ToString();

                        if (selectTitle.Contains("Select"))
                        {
                            LblCountry.Text = "Select";
                        }
                        else
                        {
                           LblCountry.Text = selectTitle;
                        }
                    }
                    else
                    {
                        LblCountry.Text = SourcePicker.Text;
                    }

                    errorLayout?.HideErrorWithChange(this);
                    action?.Invoke(PickerValue);
                    
                    App.Instance.Profile_HasChange = true;
                }, true, false);
            }
            LblCountry = new CustomLabel(id: id + "_label", pageId: pageId)
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0),
                BackgroundColor = Color.Transparent,
            };
            // Replaces the horizontal padding set in the initializer with none.
            LblCountry.Padding = new Thickness(0, 0);
            // One recognizer is shared by the arrow image and ControlLayout. It focuses the picker
            // on the main thread to open it.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() => {
                    SourcePicker.Focus();
                });
            };

			var cachedImg = new CustomImage()
			{
				WidthRequest = 28,
				HeightRequest = 28,
				Margin = new Thickness(0, 0, 10, 0),
			};
            cachedImg.Source = ThemeHelper.ImageResourceForImageName("arrow_dropdown_blue.png");
            cachedImg.GestureRecognizers.Add(tgr);

            var couHori = new CustomStackLayout(null, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };

            couHori.Children.Add(LblCountry);
            couHori.Children.Add(cachedImg);
            // The "dalviLix" theme gets a cream row background, and every other theme gets white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {

                couHori.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                couHori.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            ControlLayout = new CustomStackLayout(id, pageId);
            ControlLayout.Children.Add(couHori);
            ControlLayout.Children.Add(SourcePicker);

            ControlLayout.GestureRecognizers.Add(tgr);

            // Appending "-*" lets the split below produce a separate "*" part that is drawn in
            // red, so "Country" becomes "Country-*" and then ["Country", "*"].
            if (isRequired)
            {
                caption += "-*";
            }

            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Margin = new Thickness(0, 0, 0, 0);
            this.Spacing = 0;

            var lblCaption = new CustomLabel(id: id + "_caption", pageId: pageId)
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                Text = caption,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = isCSMY?13:11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1f),
            };
            if (showCaption)
            {
                StackLayout captionSL = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                this.Children.Add(captionSL);
                // Any part other than "*" is written into the same caption label.
                var captions = caption.Split('-');
                foreach (var cap in captions)
                {
                    if (cap.Equals("*"))
                    {
                        var lblCaptionMandatoryLine = new CustomLabel(id: id + "_caption", pageId: pageId)
                        {
                            VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(0, 0, 0, 5),
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*"
                        };
                        captionSL.Children.Add(lblCaptionMandatoryLine);
                    }
                    else
                    {
                        lblCaption.Text = cap;
                        captionSL.Children.Add(lblCaption);
                    }
                }
            }
            else
            {
                // Without a caption row, the caption becomes the label's initial text, including
                // the "-*" added when required.
                LblCountry.Text = caption;
            }

            // The underline takes the caption label's text colour, so it follows that label's
            // theming.
            var builderCountryLine = new BoxView()
            {
                Color = lblCaption.TextColor,
                HeightRequest = 1,
                Opacity = isCSMY?1:0.3,
            };

            ControlLayout.Children.Add(builderCountryLine);

            this.Children.Add(ControlLayout);

            // Classic style uses a 5 left margin, hides the underline and gives the row a fixed 40
            // height with a grey 1-wide border.
            LblCountry.Margin = new Thickness(App.Instance.appConfig.ClassicalStyle ? 5 : 0, 0, 0, 0);
            if (App.Instance.appConfig.ClassicalStyle)
            {
                builderCountryLine.IsVisible = false;
                ControlLayout.HeightRequest = 40;
                ControlLayout.VerticalOptions = LayoutOptions.Center;
                LblCountry.HeightRequest = ControlLayout.HeightRequest;
                LblCountry.VerticalTextAlignment = TextAlignment.Center;
                couHori.Effects.Add(new BorderColorEffect() { Color = Color.FromHex("#dbdbdb"), BorderWidth = 1});
            }
        }
    }
}
