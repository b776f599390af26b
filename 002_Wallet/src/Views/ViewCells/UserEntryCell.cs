/*
 * Builds Xamarin.Forms view trees for the sign-up, profile, feedback and consent screens. Each
 * static builder returns a finished layout and hands its inner controls back through out
 * parameters, so the calling page can read values, change visibility and attach more behaviour.
 * Optional Action callbacks are subscribed to control events only when they are not null. The
 * entry layouts create their text box through BuildEntry, and the yes/no and option rows use
 * CreateCheckBox. Styling reads app state at build time: the classical-style flag and theme name
 * in App.Instance.appConfig, the runtime platform, the screen width and the package name.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using XLabs.Forms.Controls;
using CheckBox = XLabs.Forms.Controls.CheckBox;
using Wallet.Views.Custom;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using System.Linq;
using Wallet.Models;
using System.Windows.Input;
using XLabs;
using Wallet.Utils;
using Wallet.Models.Network;
using Wallet.Views.CustomLayout;
using Wallet.Views.CustomControl;

namespace Wallet.Views.ViewCells
{
    /// <summary>
    /// Has no fields, so no state is kept between calls. Every call creates new controls, and the
    /// returned layout and out controls belong to the caller.
    /// </summary>
    public class UserEntryCell
    {
        #region Login And Signup Controls
        /// <summary>
        /// Stacks three views vertically: a label, the Facebook image button, then a second label.
        /// The image becomes tappable only when actTapFB is given. The two labels and the image
        /// take their content from their ids and pageId. The container uses id and pageId, with no
        /// spacing or margin, so the spacing comes only from the label margins.
        /// </summary>
        public static CustomStackLayout BuildSignupHeader(out CustomImage signUpFBButton, out CustomLabel noFbLabel,Action actTapFB = null,string id = null,string pageId = null)
        {
            CustomLabel fbLabel = new CustomLabel("SignupFbLabel", pageId)
            {
                Margin = new Thickness(0, 5, 0, 5),
                TextColor = Color.FromHex("#383838")
            };
            noFbLabel = new CustomLabel("DontHaveFbLabel", pageId)
            {
                Margin = new Thickness(0, 5, 0, 10),
                TextColor = Color.FromHex("#383838")
            };
            signUpFBButton = new CustomImage("Signup_With_Fb", pageId)
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Without actTapFB, no gesture recognizer is added and the image is display only.
            if (actTapFB != null)
            {
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    // The tap goes through TapManager.GetInstance().AllowOneShortDuration, which
                    // receives the real callback, instead of calling actTapFB directly.
                    TapManager.GetInstance().AllowOneShortDuration(() =>
                    {
                        actTapFB();
                    });
                };
                signUpFBButton.GestureRecognizers.Add(tap);
            }
            var absoluteLayout = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = 0
            };
            // The order of these children sets the on-screen order from top to bottom. A caller
            // that reads Children by index depends on this order.
            absoluteLayout.Children.Add(fbLabel);
            absoluteLayout.Children.Add(signUpFBButton);
            absoluteLayout.Children.Add(noFbLabel);
            return absoluteLayout;
        }

        /// <summary>
        /// Returns a vertical box holding two buttons: the plain sign-up button and the Facebook
        /// sign-up button. Each Clicked handler is attached only when its action is not null. Both
        /// buttons use pageId, but the container is built with a null pageId.
        /// </summary>
        public static CustomStackLayout BuilldSignupFooter(out CustomButton btnSignup, out CustomButton btnSignupFB, string pageId, Action actSignup = null, Action actSignupFB = null, string id = null)
        {

            btnSignup = new CustomButton("SignUp_SignUpWOFacebookButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 30, 0, 10)
            };
            // Starts hidden. The caller must set IsVisible on btnSignupFB through the out
            // parameter to show it.
            btnSignupFB = new CustomButton("SignupWFbButton", pageId)
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 30, 0, 10),
                FontAttributes = FontAttributes.Bold
            };
            if (actSignup != null)
            {
                btnSignup.Clicked += (s, e) =>
                {
                    actSignup();
                };
            }

            if (actSignupFB != null)
            {
                btnSignupFB.Clicked += (s, e) =>
                {
                    actSignupFB();
                };
            }
            // The container gets id but not pageId, so any page-level styling keyed on pageId
            // reaches the buttons only.
            var signupBox = new CustomStackLayout(id, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = 0
            };
            signupBox.Children.Add(btnSignup);
            signupBox.Children.Add(btnSignupFB);
            return signupBox;
        }
        #endregion

        #region Profile page controls

        /// <summary>
        /// Builds a caption label above a fixed-height ListView whose rows use InterestViewCell.
        /// The ListView is returned through listBoxInterest so the caller can set ItemsSource. The
        /// caption keeps its id-driven text unless label is non-empty.
        /// </summary>
        public static CustomStackLayout BuilldInterestList(out ListView listBoxInterest, string id = null, string pageId = null, string label = null)
        {
            CustomLabel interestLabel = new CustomLabel("InterestLabel", pageId)
            {
                Margin = new Thickness(0, 10),
                TextColor = Color.FromHex("#383838"),
                FontSize = 14,
            };
            // A null or empty label leaves the text that the "InterestLabel" id gives the caption.
            if (!string.IsNullOrEmpty(label))
            {
                interestLabel.Text = label;
            }

            var dataTemplate = new DataTemplate(() => new InterestViewCell());

            var height = 35;
            // RecycleElement reuses the InterestViewCell instances as rows scroll, so the cell
            // must refresh fully from its BindingContext. Every row is fixed at 35 units.
            var listBox = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = dataTemplate,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = height
            };
            listBoxInterest = listBox;
            // The wrapper is sized to four and a half rows: 4.5 × 35 = 157.5 units. The half row
            // shows that the list scrolls.
            var num = 4.5;
            var boxView = new CustomStackLayout(id, null)
            {
                HeightRequest = (num * height),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            boxView.Children.Add(listBoxInterest);
          
            CustomStackLayout tableBox = boxView;
            var contain = new CustomStackLayout(null, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = 0
            };
            contain.Children.Add(interestLabel);
            contain.Children.Add(tableBox);
            return contain;
        }

        /// <summary>
        /// Reuses BuilldInterestList without a custom label, then appends a bold "Save" button
        /// under the list inside the same container. The ListView comes back through
        /// listBoxInterest exactly as BuilldInterestList provides it.
        /// </summary>
        public static CustomStackLayout BuilldProfileFooter(out ListView listBoxInterest,Action actSubmit = null, string id = null, string pageId = null)
        {
            var btnSubmit = new CustomButton("Button_Submit_Id", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Text = "Save",
                FontAttributes = FontAttributes.Bold
            };

            if (actSubmit != null)
            {
                btnSubmit.Clicked += (s, e) =>
                {
                    actSubmit();
                };
            }
            // id and pageId are passed through, so the returned container is the one
            // BuilldInterestList built, now with the button added last.
            var container = BuilldInterestList(out listBoxInterest, id, pageId);
            container.Children.Add(btnSubmit);
            return container;
        }
        #endregion

        #region ENTRY_CONTROLS
        /// <summary>
        /// Builds a labelled text field. The result is a vertical stack of an optional caption row,
        /// an absolute layout holding the entry with an icon strip over its right side, a hidden
        /// error label and a one-unit underline. Entry, icons and underline are linked through
        /// event handlers that capture local variables, so each call's controls are independent.
        /// The look changes with the package name (isOldVersion), the classical-style flag and the
        /// theme name. The entry and the inner absolute layout come back through out parameters.
        /// extraCommand takes no part in building the layout.
        /// </summary>
        public static CustomStackLayout BuildEntryLayout(out CustomEntryEx entry, out View secondBoundaryView, string controlId = null, string placeholder = null, bool showCaption = false, string pageId = null, Keyboard keyboardType = null, bool isPassword = false, Command extraCommand = null, bool isShowIconEye = false, bool isShowIconClose = false, bool isShowIconInfo = false, int maxLength = 50)
        {
            // isOldVersion is true only when the package name equals one of the two listed
            // identifiers. It then switches the caption font size and the underline opacity.
            bool isOldVersion = false;
            string packageName = Wallet.Helpers.Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isOldVersion = true;
            }

            secondBoundaryView = null;
            // A null placeholder is passed on purpose. BuildEntry then sets no placeholder, and
            // the placeholder or caption text is applied further down, depending on showCaption.
            entry = BuildEntry(placeholder: null, type: keyboardType, id: controlId, pageId: pageId, showCaption: showCaption, isPassword: isPassword);
            // The default of 50 characters applies unless the caller passes another maxLength.
            entry.MaxLength = maxLength;
            entry.Margin = new Thickness(0, 0);
            // Non-classical styles remove the left padding. In classical style, only the ALTEMEX theme
            // sets it, to 15; other themes keep the control's default.
            if (!App.Instance.appConfig.ClassicalStyle)
            {
                entry.LeftPadding = 0;
            }
            else
            {
                if (App.Instance.appConfig.ThemeName.Equals("ALTEMEX"))
                {
                    entry.LeftPadding = 15;
                }
            }

            // boundaryBox carries controlId and pageId. Its children are added in this order:
            // caption row (only when showCaption), secondBoundaryView, lbError, hozLine.
            var boundaryBox = new CustomStackLayout(controlId, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.Transparent
            };
            // In old-version packages the caption uses size 13, otherwise 11. The same caption
            // label collects every non-star segment of the placeholder below.
            CustomLabel lbCaption = new CustomLabel(controlId + "_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = isOldVersion ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };
            // With showCaption, the placeholder text becomes a caption above the field instead of
            // hint text inside it. A "*" segment becomes a separate red label.
            if (showCaption)
            {
                var container = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                boundaryBox.Children.Add(container);
                // Null or empty becomes "", which splits into one empty segment. The loop then
                // appends nothing and still adds the caption label.
                if (string.IsNullOrEmpty(placeholder))
                {
                    placeholder = "";
                }
                // The split is on '-'. "First Name-*" gives ["First Name", "*"]: the caption reads
                // "First Name" and a red "*" label follows it.
                string[] splitPlaceHolder = placeholder?.Split('-');
                for (int i = 0; i < splitPlaceHolder.Length; i++)
                {
                    string str = splitPlaceHolder[i];
                    // Only a segment that is exactly "*" becomes a red marker. A segment such as
                    // "Name*" stays plain caption text.
                    if (str.Equals("*"))
                    {
                        var lbSpecialText = new CustomLabel(controlId + "_caption", pageId)
                        {
                            VerticalTextAlignment = TextAlignment.End,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(0, 0, 0, 5),
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*"
                        };
                        container.Children.Add(lbSpecialText);
                    }
                    else
                    {
                        // Appends to whatever text the caption label already holds from its id, so
                        // the segments join in order into one string.
                        lbCaption.Text += str;

                        container.Children.Add(lbCaption);

                        // Restores the dashes that the split removed, but never in front of a
                        // trailing "*". "Date-of-Birth" gives "Date-", then "Date-of-", then
                        // "Date-of-Birth". For "Name-*", the segment at index Length-2 is followed
                        // by "*", so no dash is added.
                        if (splitPlaceHolder.Length >= 2)
                        {
                            if (i < (splitPlaceHolder.Length - 2))
                            {
                                lbCaption.Text += "-";
                            }
                            else if (i == (splitPlaceHolder.Length - 2))
                            {
                                string str1 = splitPlaceHolder[splitPlaceHolder.Length - 1];
                                if (!str1.Equals("*"))
                                {
                                    lbCaption.Text += "-";
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a caption the raw placeholder, dashes and "*" included, becomes the
                // entry's hint text.
                entry.Placeholder = placeholder;
            }

            // Always created, but added to the icon strip only when isShowIconInfo is true. In
            // classical style it is also hidden.
            var iconInfo = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("info.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24
            };

            // The icon starts as the "hide" image because the entry starts masked when isPassword
            // is true.
            var iconShowPass = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = isPassword
            };
            // The entry is passed as CommandParameter, so the command toggles IsPassword on that
            // same entry and swaps the icon. Masked shows icon_hide_pass and unmasked shows
            // icon_show_pass.
            var tapToShowPass = new TapGestureRecognizer();
            tapToShowPass.CommandParameter = entry;
            tapToShowPass.Command = new Command<CustomEntryEx>(entry1 =>
            {
                if (entry1.IsPassword)
                {
                    entry1.IsPassword = false;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_show_pass.png");
                }
                else
                {
                    entry1.IsPassword = true;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png");
                }
            });
            iconShowPass.GestureRecognizers.Add(tapToShowPass);
            // Starts hidden. The TextChanged, Unfocused and tap handlers below drive its
            // visibility.
            var iconClose = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_close_input.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = false
            };
            // Tapping clears the text and hides the icon at once. Setting Text to "" also raises
            // TextChanged, which hides it again.
            var tapToClose = new TapGestureRecognizer();
            tapToClose.CommandParameter = entry;
            tapToClose.Command = new Command<CustomEntryEx>(entry1 =>
            {
                iconClose.IsVisible = false;
                entry1.Text = "";
            });
            iconClose.GestureRecognizers.Add(tapToClose);
            // This absolute layout lets the icon strip overlap the entry. It is returned through
            // secondBoundaryView, so the caller can add more overlays. The entry goes in at
            // Rectangle(0, 0, 1, 40) with WidthProportional: full width, and 40 units high in
            // absolute units.
            secondBoundaryView = new CustomAbsoluteLayout()
            {
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };
            boundaryBox.Children.Add(secondBoundaryView);
            // Hidden until ShowLineError fires, which only the classical-style branch wires up.
            // Its text is then replaced by the message passed in.
            CustomLabel lbError = new CustomLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                Margin = new Thickness(0, 2, 0, 0),
                TextColor = Color.FromRgb(233, 95, 80),
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique")
            };
            boundaryBox.Children.Add(lbError);
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(entry, new Rectangle(0, 0, 1, 40), AbsoluteLayoutFlags.WidthProportional);
            // With PositionProportional, x 0.965 places the strip at 0.965 × (parent width − strip
            // width). In a 300-wide field with a 48-wide strip that is 0.965 × 252 ≈ 243, leaving
            // about 9 units on the right. y 0.5 centres it vertically.
            var bcIcon = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
            };
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(bcIcon, new Rectangle(0.965, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            // Icons are added left to right: info, then eye, then close. The eye icon needs both
            // isPassword and isShowIconEye.
            if (isShowIconInfo)
            {
                bcIcon.Children.Add(iconInfo);
            }
            if (isPassword && isShowIconEye)
            {
                bcIcon.Children.Add(iconShowPass);
            }
            if (isShowIconClose)
            {
                bcIcon.Children.Add(iconClose);
            }
            // The close icon appears whenever the text is non-empty, including text set from code,
            // and hides when the text is cleared.
            entry.TextChanged += (s, e) =>
            {
                var txt = (s as CustomEntryEx).Text;
                if (string.IsNullOrEmpty(txt))
                {
                    iconClose.IsVisible = false;
                }
                else
                {
                    iconClose.IsVisible = true;
                }
            };

            // The underline takes the caption label's text colour. Its opacity signals focus: 0.3
            // at rest, 0.4 while focused and 0.1 after focus is lost. In old-version packages it
            // stays at 1.
            var hozLine = new CustomBoxView()
            {
                HeightRequest = 1,
                Color = lbCaption.TextColor,
                Opacity = isOldVersion ? 1 : 0.3
            };
            boundaryBox.Children.Add(hozLine);
            entry.Focused += (s, e) =>
            {
                hozLine.Opacity = isOldVersion ? 1 : 0.4;
            };

            // Losing focus also hides the close icon, even when text remains. It reappears on the
            // next text change.
            entry.Unfocused += (s, e) =>
            {
                hozLine.Opacity = isOldVersion ? 1 : 0.1;
                iconClose.IsVisible = false;
            };
            // Classical style replaces the underline with a 1-unit #dbdbdb border effect, fixes
            // the entry at 40 units high, hides the info icon and shows validation messages in
            // lbError. Outside classical style, ShowLineError and HideLineError have no handler
            // here.
            if (App.Instance.appConfig.ClassicalStyle)
            {
                entry.BackgroundColor = Color.White;
                hozLine.IsVisible = false;

                var borderColor = Color.FromHex("#dbdbdb");
                var stroke = new BorderColorEffect()
                {
                    Color = borderColor,
                    BorderWidth = 1
                };
                entry.Effects.Add(stroke);
                entry.PlaceholderColor = Color.FromHex("7d7d7d");
                entry.HeightRequest = 40;
                if (iconInfo != null)
                {
                    iconInfo.IsVisible = false;
                }
                // ShowLineError puts the message into lbError and shows it. HideLineError only
                // hides it and keeps the last text.
                entry.ShowLineError += (msg) =>
                {
                    lbError.Text = msg;
                    lbError.IsVisible = true;
                };
                entry.HideLineError += () =>
                {
                    lbError.IsVisible = false;
                };
            }
            // This runs after the classical-style block and always overrides its white background.
            // dalviLix gets its own tint, and every other theme gets white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                entry.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                entry.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            // Only the outer stack is returned. The entry and the absolute layout reach the caller
            // through the out parameters set above.
            return boundaryBox;
        }

        /// <summary>
        /// Works like BuildEntryLayout, with two differences. maxLength is nullable and is applied
        /// only when it has a value, so null keeps the entry's own limit. It also adds a hidden,
        /// grey, 40-wide label (returned as lb) to the absolute layout, in the same rectangle as
        /// the entry.
        /// </summary>
        public static CustomStackLayout BuildEntryLayoutv2(out CustomEntryEx entry, out View secondBoundaryView, out CustomLabel lb, string controlId = null, string placeholder = null, bool showCaption = false, string pageId = null, Keyboard keyboardType = null, bool isPassword = false, Command extraCommand = null, bool isShowIconEye = false, bool isShowIconClose = false, bool isShowIconInfo = false, int? maxLength = 50)
        {
            bool isOldVersion = false;
            string packageName = Wallet.Helpers.Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isOldVersion = true;
            }

            secondBoundaryView = null;
            entry = BuildEntry(placeholder: null, type: keyboardType, id: controlId, pageId: pageId, showCaption: showCaption, isPassword: isPassword);
            // maxLength.HasValue alone decides the case: null skips the assignment, and 50 or any
            // other value sets MaxLength.
            if (maxLength != null && maxLength.HasValue)
            {
                entry.MaxLength = maxLength.Value;
            }
            entry.Margin = new Thickness(0, 0);
            // Non-classical styles remove the left padding. In classical style, only ALTEMEX sets 15.
            if (!App.Instance.appConfig.ClassicalStyle)
            {
                entry.LeftPadding = 0;
            }
            else
            {
                if (App.Instance.appConfig.ThemeName.Equals("ALTEMEX"))
                {
                    entry.LeftPadding = 15;
                }
            }

            var boundaryBox = new CustomStackLayout(controlId, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.Transparent
            };
            CustomLabel lbCaption = new CustomLabel(controlId + "_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = isOldVersion ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };
            if (showCaption)
            {
                var container = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                boundaryBox.Children.Add(container);
                if (string.IsNullOrEmpty(placeholder))
                {
                    placeholder = "";
                }
                string[] splitPlaceHolder = placeholder?.Split('-');
                for (int i = 0; i < splitPlaceHolder.Length; i++)
                {
                    string str = splitPlaceHolder[i];
                    if (str.Equals("*"))
                    {
                        var lbSpecialText = new CustomLabel(controlId + "_caption", pageId)
                        {
                            VerticalTextAlignment = TextAlignment.End,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(0, 0, 0, 5),
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*"
                        };
                        container.Children.Add(lbSpecialText);
                    }
                    else
                    {
                        lbCaption.Text += str;

                        container.Children.Add(lbCaption);

                        if (splitPlaceHolder.Length >= 2)
                        {
                            if (i < (splitPlaceHolder.Length - 2))
                            {
                                lbCaption.Text += "-";
                            }
                            else if (i == (splitPlaceHolder.Length - 2))
                            {
                                string str1 = splitPlaceHolder[splitPlaceHolder.Length - 1];
                                if (!str1.Equals("*"))
                                {
                                    lbCaption.Text += "-";
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                entry.Placeholder = placeholder;
            }

            var iconInfo = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("info.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24
            };

            var iconShowPass = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = isPassword
            };
            var tapToShowPass = new TapGestureRecognizer();
            tapToShowPass.CommandParameter = entry;
            tapToShowPass.Command = new Command<CustomEntryEx>(entry1 =>
            {
                if (entry1.IsPassword)
                {
                    entry1.IsPassword = false;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_show_pass.png");
                }
                else
                {
                    entry1.IsPassword = true;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png");
                }
            });
            iconShowPass.GestureRecognizers.Add(tapToShowPass);
            var iconClose = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_close_input.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = false
            };
            var tapToClose = new TapGestureRecognizer();
            tapToClose.CommandParameter = entry;
            tapToClose.Command = new Command<CustomEntryEx>(entry1 =>
            {
                iconClose.IsVisible = false;
                entry1.Text = "";
            });
            iconClose.GestureRecognizers.Add(tapToClose);
            secondBoundaryView = new CustomAbsoluteLayout()
            {
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };
            boundaryBox.Children.Add(secondBoundaryView);
            CustomLabel lbError = new CustomLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                Margin = new Thickness(0, 2, 0, 0),
                TextColor = Color.FromRgb(233, 95, 80),
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique")
            };
            boundaryBox.Children.Add(lbError);

            // lb is added to the absolute layout before the entry and shares the Rectangle(0, 0,
            // 1, 40). Later children are drawn on top, so the entry covers it. The caller must
            // make it visible and arrange the two if it is to show, for example as a code prefix.
            lb = new CustomLabel("CountryBox_label", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                LineBreakMode = LineBreakMode.TailTruncation,
                WidthRequest = 40,
                TextColor = Color.FromHex("#b5b5b5"),
                Text = "",
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(lb, new Rectangle(0, 0, 1, 40), AbsoluteLayoutFlags.WidthProportional);
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(entry, new Rectangle(0, 0, 1, 40), AbsoluteLayoutFlags.WidthProportional);
            var bcIcon = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
            };
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(bcIcon, new Rectangle(0.965, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            if (isShowIconInfo)
            {
                bcIcon.Children.Add(iconInfo);
            }
            if (isPassword && isShowIconEye)
            {
                bcIcon.Children.Add(iconShowPass);
            }
            if (isShowIconClose)
            {
                bcIcon.Children.Add(iconClose);
            }
            entry.TextChanged += (s, e) =>
            {
                var txt = (s as CustomEntryEx).Text;
                if (string.IsNullOrEmpty(txt))
                {
                    iconClose.IsVisible = false;
                }
                else
                {
                    iconClose.IsVisible = true;
                }
            };

            var hozLine = new CustomBoxView()
            {
                HeightRequest = 1,
                Color = lbCaption.TextColor,
                Opacity = isOldVersion ? 1 : 0.3
            };
            boundaryBox.Children.Add(hozLine);
            entry.Focused += (s, e) =>
            {
                hozLine.Opacity = isOldVersion ? 1 : 0.4;
            };

            entry.Unfocused += (s, e) =>
            {
                hozLine.Opacity = isOldVersion ? 1 : 0.1;
                iconClose.IsVisible = false;
            };
            // Same classical-style block as in BuildEntryLayout: border effect, 40-unit height,
            // hidden info icon and hidden underline, with errors shown through lbError.
            if (App.Instance.appConfig.ClassicalStyle)
            {
                entry.BackgroundColor = Color.White;
                hozLine.IsVisible = false;

                var borderColor = Color.FromHex("#dbdbdb");
                var stroke = new BorderColorEffect()
                {
                    Color = borderColor,
                    BorderWidth = 1
                };
                entry.Effects.Add(stroke);
                entry.PlaceholderColor = Color.FromHex("7d7d7d");
                entry.HeightRequest = 40;
                if (iconInfo != null)
                {
                    iconInfo.IsVisible = false;
                }
                entry.ShowLineError += (msg) =>
                {
                    lbError.Text = msg;
                    lbError.IsVisible = true;
                };
                entry.HideLineError += () =>
                {
                    lbError.IsVisible = false;
                };
            }
            // As in BuildEntryLayout, this theme check runs last and sets the final entry
            // background whatever the classical branch did.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                entry.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                entry.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            return boundaryBox;
        }

        /// <summary>
        /// Variant that reads neither the package name nor the theme. The caption becomes one label
        /// with spans, the icon strip sits flush right, and errors show as a red underline instead
        /// of a text label. CustomEntryEx's InputFocused and InputUnFocused callbacks are raised
        /// from the focus handlers.
        /// </summary>
        public static CustomStackLayout BuildEntryLayout_NoConfgi(out CustomEntryEx entry, out View secondBoundaryView, string controlId = null, string placeholder = null, bool showCaption = false, string pageId = null, Keyboard keyboardType = null, bool isPassword = false, Command extraCommand = null, bool isShowIconEye = false, bool isShowIconClose = false, bool isShowIconInfo = false)
        {
            secondBoundaryView = null;
            entry = BuildEntry(placeholder: null, type: keyboardType, id: controlId, pageId: pageId, showCaption: showCaption, isPassword: isPassword);
            entry.Margin = new Thickness(0, 0);
            // Only non-classical style clears the padding here. The LeftPadding = 0 further down
            // then clears it in every style.
            if (!App.Instance.appConfig.ClassicalStyle)
            {
                entry.LeftPadding = 0;
            }

            var boundaryBox = new CustomStackLayout(controlId, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = Color.Transparent
            };
            // Unlike the other layouts, the caption has no bottom margin and uses opacity 0.9. Its
            // font size comes from its id, and the spans below copy it.
            CustomLabel lbCaption = new CustomLabel(controlId + "_caption", pageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 0),
                Opacity = 0.9,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.0)
            };
            if (showCaption)
            {
                // The spans are built only when the id left the caption empty. A caption that
                // already has text keeps it unchanged.
                if (string.IsNullOrEmpty(lbCaption.Text))
                {
                    var text = lbCaption.Text;
                    if (string.IsNullOrEmpty(text)) { text = placeholder; }
                    // Each '-' segment becomes one span, and the dashes are dropped. "Name-*"
                    // gives a span "Name" in the caption colour and a red span "*". placeholder
                    // must not be null here, or Split throws NullReferenceException.
                    string[] splitPlaceHolder = text.Split('-');
                    var formattedString = new FormattedString();
                    foreach (var str in splitPlaceHolder)
                    {
                        var txtColor = lbCaption.TextColor;
                        if (str.Equals("*"))
                        {
                            txtColor = Color.Red;
                        }
                        formattedString.Spans.Add(new Span()
                        {
                            Text = str,
                            TextColor = txtColor,
                            FontFamily = lbCaption.FontFamily,
                            FontSize = lbCaption.FontSize,
                        });
                    }
                    lbCaption.FormattedText = formattedString;
                }
                boundaryBox.Children.Add(lbCaption);
            }
            else
            {
                entry.Placeholder = placeholder;
            }

            var iconInfo = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("info.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24
            };

            var iconShowPass = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = isPassword
            };
            var tapToShowPass = new TapGestureRecognizer();
            tapToShowPass.CommandParameter = entry;
            tapToShowPass.Command = new Command<CustomEntryEx>(entry1 =>
            {
                if (entry1.IsPassword)
                {
                    entry1.IsPassword = false;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_show_pass.png");
                }
                else
                {
                    entry1.IsPassword = true;
                    iconShowPass.Source = ThemeHelper.ImageResourceForImageName("icon_hide_pass.png");
                }
            });
            iconShowPass.GestureRecognizers.Add(tapToShowPass);
            var iconClose = new Image
            {
                Source = ThemeHelper.ImageResourceForImageName("icon_close_input.png"),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 24,
                WidthRequest = 24,
                IsVisible = false
            };
            var tapToClose = new TapGestureRecognizer();
            tapToClose.CommandParameter = entry;
            tapToClose.Command = new Command<CustomEntryEx>(entry1 =>
            {
                iconClose.IsVisible = false;
                entry1.Text = "";
            });
            iconClose.GestureRecognizers.Add(tapToClose);
            secondBoundaryView = new CustomAbsoluteLayout()
            {
                Margin = new Thickness(0, 0),
                Padding = new Thickness(0, 0)
            };
            boundaryBox.Children.Add(secondBoundaryView);
            // This clears the left padding in every style, overriding the class-based setting
            // above.
            entry.LeftPadding = 0;
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(entry, new Rectangle(0, 0, 1, entry.HeightRequest), AbsoluteLayoutFlags.WidthProportional);
            // The entry is added with height entry.HeightRequest. If that was never set it is -1,
            // the same value as AbsoluteLayout.AutoSize, so the entry takes its own measured
            // height. The icon strip sits at x 1, so its right edge lines up with the field's
            // right edge.
            var bcIcon = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
            };
            ((CustomAbsoluteLayout)secondBoundaryView).Children.Add(bcIcon, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize), AbsoluteLayoutFlags.PositionProportional);
            if (isShowIconInfo)
            {
                bcIcon.Children.Add(iconInfo);
            }
            if (isPassword && isShowIconEye)
            {
                bcIcon.Children.Add(iconShowPass);
            }
            if (isShowIconClose)
            {
                bcIcon.Children.Add(iconClose);
            }
            entry.TextChanged += (s, e) =>
            {
                var txt = (s as CustomEntryEx).Text;
                if (string.IsNullOrEmpty(txt))
                {
                    iconClose.IsVisible = false;
                }
                else
                {
                    iconClose.IsVisible = true;
                }
            };

            // The underline is light grey at rest and darker grey while focused. It turns red
            // while an error is shown.
            Color focusColor = Color.FromRgb(118, 118, 118);
            Color unfocusColor = Color.FromRgb(231, 231, 231);
            var hozLine = new CustomBoxView()
            {
                HeightRequest = 1,
                Color = unfocusColor,
                TabIndex = 0
            };
            boundaryBox.Children.Add(hozLine);
            // Raises the entry's InputFocused callback first, then recolours the line only when it
            // is not in the error state. The close icon is shown at once if the field already has
            // text.
            entry.Focused += (s, e) =>
            {
                var current = (CustomEntryEx)s;
                current.InputFocused?.Invoke();
                // TabIndex on the line serves as an error flag. ShowLineError sets it to -1, and
                // the focus handlers then leave the red colour alone.
                if (hozLine.TabIndex != -1)
                {
                    hozLine.Color = focusColor;
                }

                var txt = (s as CustomEntryEx).Text;
                if (string.IsNullOrEmpty(txt))
                {
                    iconClose.IsVisible = false;
                }
                else
                {
                    iconClose.IsVisible = true;
                }
            };

            // Losing focus raises InputUnFocused, restores the rest colour unless in the error
            // state, and hides the close icon.
            entry.Unfocused += (s, e) =>
            {
                var current = (CustomEntryEx)s;
                current.InputUnFocused?.Invoke();
                if (hozLine.TabIndex != -1)
                {
                    hozLine.Color = unfocusColor;
                }
                iconClose.IsVisible = false;
            };

            // Marks the error on the underline only: full opacity, red colour and the -1 flag. The
            // msg argument is not displayed.
            entry.ShowLineError += (msg) =>
            {
                hozLine.Opacity = 1;
                hozLine.Color = Color.FromRgb(233, 95, 80);
                hozLine.TabIndex = -1;
            };
            // Clearing the error always returns to the rest colour and flag 0, even while the
            // entry still has focus.
            entry.HideLineError += () =>
            {
                hozLine.Color = unfocusColor;
                hozLine.TabIndex = 0;
            };

            return boundaryBox;
        }

        /// <summary>
        /// Builds a multi-line field for a DynamicForm element. It uses element.Title as the
        /// caption, shows a red "*" only when element.Required, has a bordered 150-high editor and
        /// an error label under it. The editor is registered with errorLayout, and the editor comes
        /// back through the out parameter.
        /// </summary>
        public static View BuildEditor(out CustomEditor editor, DynamicForm element, CustomErrorLayout errorLayout)
        {
            bool isOldVersion = false;
            string packageName = Wallet.Helpers.Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isOldVersion = true;
            }
            editor = new CustomEditor(element.Field, null, null)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 150
            };
            // A throwaway editor created with the shared "Editor"/"CommonPage" ids supplies text
            // colour, background, font family and size. The real editor is keyed by element.Field,
            // so its own id would not give these shared styles.
            CustomEditor tempEditor = new CustomEditor("Editor", "CommonPage");
            editor.TextColor = tempEditor.TextColor;
            editor.BackgroundColor = tempEditor.BackgroundColor;
            editor.FontFamily = tempEditor.FontFamily;
            editor.FontSize = tempEditor.FontSize;
            editor.FixWidthAndroidUI();
            // Registering links the editor to the form's CustomErrorLayout, which can then check
            // it with the other fields.
            errorLayout.RegisterCheckErrorEditor(editor);

            var boundaryBox = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 5)
            };

            CustomLabel lbCaption = new CustomLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                Text = element.Title,
                Opacity = 0.8,
                FontSize = isOldVersion ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };

            var container = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            boundaryBox.Children.Add(container);
            container.Children.Add(lbCaption);

            // The star label is always created. element.Required only sets whether it is visible.
            var lbSpecialText = new CustomLabel()
            {
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 0, 0, 5),
                Opacity = 0.8,
                FontSize = 11,
                TextColor = Color.Red,
                Text = "*",
                IsVisible = element.Required
            };
            container.Children.Add(lbSpecialText);

            var absoluteLayout = new CustomStackLayout()
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
            absoluteLayout.Children.Add(editor);
            boundaryBox.Children.Add(absoluteLayout);


            // The editor always gets the light grey border. There is no underline or
            // classical-style branch here.
            var stroke = new BorderColorEffect()
            {
                Color = Color.FromHex("#dbdbdb"),
                BorderWidth = 1
            };
            editor.Effects.Add(stroke);

            CustomLabel lbError = new CustomLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                Margin = new Thickness(0, 4, 0, 0),
                TextColor = Color.FromRgb(233, 95, 80),
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique")
            };
            boundaryBox.Children.Add(lbError);

            // Unlike the NoConfgi entry, this editor shows its error as text: the message replaces
            // the label text, and hiding keeps the text.
            editor.ShowLineError += (msg) =>
            {
                lbError.Text = msg;
                lbError.IsVisible = true;
            };
            editor.HideLineError += () =>
            {
                lbError.IsVisible = false;
            };

            return boundaryBox;
        }

        /// <summary>
        /// The shared factory for every CustomEntryEx in this class. It fills the width, has a
        /// transparent native border, a keyboard (Keyboard.Default when type is null) and the given
        /// masking.
        /// </summary>
        public static CustomEntryEx BuildEntry(string placeholder, Keyboard type = null, string id = null, string pageId = null, bool showCaption = false, bool isPassword = false)
        {
            var result = new CustomEntryEx(id, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.Transparent
            };
            // With a caption shown above, the hint inside the field is always cleared, even if the
            // id set one.
            if (showCaption)
            {
                result.Placeholder = "";
            }
            else
            {
                // A placeholder argument is used only if the id left the hint empty. It is then
                // given a transparent colour, so it does not show unless a caller sets
                // PlaceholderColor later, as the classical branch of BuildEntryLayout does.
                if (string.IsNullOrEmpty(result.Placeholder) && !string.IsNullOrEmpty(placeholder))
                {
                    result.Placeholder = placeholder;
                    result.PlaceholderColor = Color.Transparent;
                }
            }

            if (type != null)
            {
                result.Keyboard = type;
            }
            else
            {
                result.Keyboard = Keyboard.Default;
            }

            // This runs last and always overwrites IsPassword, even if the id set it.
            result.IsPassword = isPassword;

            return result;
        }

        /// <summary>
        /// Builds a horizontal row: the "GenderLabel" caption, then Female and Male checkboxes.
        /// Each checkbox forwards its new checked value to its callback when one is given. The
        /// class does not make the two boxes exclusive, so any pairing rule belongs to the
        /// callbacks.
        /// </summary>
        public static CustomStackLayout BuildGenderEntry(out CheckBox chkFemale, out CheckBox chkMale, string id = null, Action<bool> actFemaleChecked = null, Action<bool> actMaleChecked = null, string pageId = null)
        {
            // EndAndExpand on Female takes the free space to its left, pushing both boxes to the
            // right end after the label. Their widths are 90 and 150.
            chkFemale = CreateCheckBox("Female", LayoutOptions.EndAndExpand);
            chkMale = CreateCheckBox("Male", LayoutOptions.End);

            chkFemale.WidthRequest = 90;
            chkMale.WidthRequest = 150;

            // The callbacks receive e.Value, the new checked state, both on checking and
            // unchecking.
            if (actFemaleChecked != null)
            {
                chkFemale.CheckedChanged += (s, e) =>
                {
                    actFemaleChecked(e.Value);
                };
            }
            if (actMaleChecked != null)
            {
                chkMale.CheckedChanged += (s, e) =>
                {
                    actMaleChecked(e.Value);
                };
            }

            var container = new CustomStackLayout(id, pageId)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            container.Children.Add(new CustomLabel("GenderLabel", pageId)
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            });
            container.Children.Add(chkFemale);
            container.Children.Add(chkMale);
            container.Margin = new Thickness(0, 5, 0, 5);
            return container;
        }

        /// <summary>
        /// Builds a yes/no row captioned by "NRICTitleLabel", with a grey, bordered entry
        /// ("NRICEntry") below it. Yes starts checked. The checkboxes and the entry come back
        /// through out parameters, and the callbacks get each box's new state.
        /// </summary>
        public static CustomStackLayout BuildNRICFINEntry(out CheckBox chkYes, out CheckBox chkNo, out CustomEntryEx icEntry, string id = null, Action<bool> actYesChecked = null, Action<bool> actNoChecked = null, string pageId = null)
        {
            chkYes = CreateCheckBox("Yes", LayoutOptions.EndAndExpand);
            // Checked is set before any handler is attached, so this default does not call
            // actYesChecked.
            chkYes.Checked = true;
            chkNo = CreateCheckBox("No", LayoutOptions.End);

            chkYes.WidthRequest = chkNo.WidthRequest = 70;

            // The entry has no placeholder and the default keyboard. Its hint, if any, comes from
            // the "NRICEntry" id.
            icEntry = BuildEntry(null, null, "NRICEntry", pageId);
            icEntry.BackgroundColor = Color.FromHex("#f6f6f6");
            icEntry.Margin = new Thickness(0, 5, 0, 5);
            var stroke = new BorderColorEffect()
            {
                Color = Color.FromHex("#dbdbdb"),
                BorderWidth = 1
            };
            icEntry.Effects.Add(stroke);

            if (actYesChecked != null)
            {
                chkYes.CheckedChanged += (s, e) =>
                {
                    actYesChecked(e.Value);
                };
            }
            if (actNoChecked != null)
            {
                chkNo.CheckedChanged += (s, e) =>
                {
                    actNoChecked(e.Value);
                };
            }

            var radioBoxContainer = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            radioBoxContainer.Children.Add(new CustomLabel("NRICTitleLabel", pageId)
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                FontSize = 12
            });
            radioBoxContainer.Children.Add(chkYes);
            radioBoxContainer.Children.Add(chkNo);

            var container = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 5)
            };
            container.Children.Add(radioBoxContainer);
            container.Children.Add(icEntry);

            return container;
        }

        /// <summary>
        /// Builds a row with a tappable label showing the picker's current text and a telephone
        /// entry beside it. Tapping the label focuses the hidden picker. The label takes only the
        /// picker's text at build time, so the caller must update mobileCode after a selection.
        /// </summary>
        public static CustomStackLayout BuildMobileEntry(CustomMobileCodePicker sourcePicker, out CustomLabel mobileCode, out CustomEntryEx mobileEntry, string id = null, string pageId = null)
        {
            mobileCode = new CustomLabel(id + "_label", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                WidthRequest = 160,
                Text = sourcePicker.Text
            };

            var tap = new TapGestureRecognizer();

            // Focus is queued on the main thread, so the picker opens after the tap handler
            // returns.
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            mobileCode.GestureRecognizers.Add(tap);

            // "Mobile Number*" goes through BuildEntry's placeholder rule: it is used only if the
            // "_entry" id sets no hint, and then with a transparent colour.
            mobileEntry = BuildEntry("Mobile Number*", Keyboard.Telephone, id + "_entry", pageId);
            mobileEntry.Margin = 0;

            var container = new CustomStackLayout(id, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            container.Children.Add(mobileCode);
            container.Children.Add(mobileEntry);
            container.Margin = new Thickness(0, 5, 0, 5);
            container.Padding = 0;
            return container;
        }
        /// <summary>
        /// Same tap-to-focus label and telephone entry as BuildMobileEntry, but the label uses the
        /// generic "Entry" style and the row is wrapped in an extra vertical stack. The entry's
        /// placeholder can be overridden with caption.
        /// </summary>
        public static Layout BuildFeedbackMobileEntry(CustomMobileCodePicker sourcePicker, out CustomLabel mobileCode, out CustomEntryEx mobileEntry, string id = null, string caption = null)
        {
            mobileCode = new CustomLabel("Entry")
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                WidthRequest = 160,
                Text = sourcePicker.Text
            };

            var tap = new TapGestureRecognizer();

            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            mobileCode.GestureRecognizers.Add(tap);

            var container = new CustomStackLayout(id)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 5, 0, 5),
                Padding = 0
            };

            var stackContainer = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // A null or empty caption falls back to "Mobile Number*".
            string captionText = null;
            if (!string.IsNullOrEmpty(caption))
            {
                captionText = caption;
            }
            else
            {
                captionText = "Mobile Number*";
            }
            // No id or pageId is passed, so the entry gets only BuildEntry's default styling.
            mobileEntry = BuildEntry(captionText, Keyboard.Telephone);
            mobileEntry.Margin = 0;
            container.Children.Add(mobileCode);
            container.Children.Add(mobileEntry);
            stackContainer.Children.Add(container);
            return stackContainer;
        }

        /// <summary>
        /// Creates a hidden DatePicker capped at the minimum-age date and a bold grey label that
        /// shows the birth date. The picker is returned through the out parameter but is not placed
        /// in the returned layout, so the caller must add it and open it, typically from
        /// actDateSelect.
        /// </summary>
        public static CustomStackLayout BuildBirthDateEntry(out DatePicker picker, out CustomLabel lblBirthDate, string id = null, Action<DateTime> actDateSelected = null, Action actDateSelect = null, string labelId = null, string pageId = null, bool isTapped = true)
        {
            // currentYear − now.Year equals −AgeRequired, so the cap is today's date moved back
            // AgeRequired years. With 18, any date later than today 18 years ago cannot be picked.
            // From 29 February, AddYears lands on 28 February in a non-leap target year.
            var currentYear = DateTime.Now.Year - App.Instance.AgeRequired;
            var currentDate = DateTime.Now;
            var currentDate18thDate = currentDate.Date.AddYears(currentYear - currentDate.Year);
            picker = new DatePicker()
            {
                IsVisible = false,
                MaximumDate = currentDate18thDate,
            };
            if (actDateSelected != null)
            {
                picker.DateSelected += (s, e) =>
                {
                    actDateSelected(e.NewDate);
                };
            }

            lblBirthDate = new CustomLabel(labelId, pageId)
            {
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#7d7d7d"),
                FontAttributes = FontAttributes.Bold
            };
            // The label gets a gesture recognizer only when actDateSelect is given. With isTapped
            // false the recognizer is still added but has no Tapped handler, so taps do nothing.
            if (actDateSelect != null)
            {
                var gestureRecognizer = new TapGestureRecognizer();
                if (isTapped)
                {
                    gestureRecognizer.Tapped += (s, e) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            actDateSelect();
                        });
                    };
                }
                lblBirthDate.GestureRecognizers.Add(gestureRecognizer);
            }
            var tmp = new CustomStackLayout(id, pageId)
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 3),
                Margin = new Thickness(0, 5, 0, 5)
            };
            tmp.Children.Add(lblBirthDate);
            var container = tmp;

            // iOS drops the 3-unit vertical padding and keeps 5 units on each side.
            if (Device.RuntimePlatform == "iOS")
            {
                container.Padding = new Thickness(5, 0);
            }
            return container;
        }
        /// <summary>
        /// Builds a white, 40-high box with a grey label showing the country picker's current text.
        /// Tapping the label focuses the picker on the main thread. The label is returned so the
        /// caller can refresh it after a selection, since it is not bound to the picker.
        /// </summary>
        public static View BuildCountryEntry(CustomCountryPicker sourcePicker, out CustomLabel lblCountry, string layoutId = null, string pageId = null)
        {
            lblCountry = new CustomLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#7d7d7d"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = sourcePicker.Text
            };
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            lblCountry.GestureRecognizers.Add(gestureRecognizer);
            // The layout uses layoutId and pageId. The label itself has no id, so its look comes
            // only from the properties set here.
            var layout = new CustomStackLayout(layoutId, pageId)
            {
                Padding = new Thickness(5, 0),
                Margin = new Thickness(0, 5, 0, 10),
                HeightRequest = 40,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            layout.Children.Add(lblCountry);
            return layout;
        }

        /// <summary>
        /// Same tap-to-focus pattern as BuildCountryEntry for a CustomContentTypeValuePicker, in a
        /// horizontal row with padding 5,3 and iOS padding 5,0. lblContentValue starts with the
        /// picker's text and must be updated by the caller.
        /// </summary>
        public static CustomStackLayout BuildContentValueType(CustomContentTypeValuePicker sourcePicker, out CustomLabel lblContentValue, string id = null, string pageId = null)
        {
            lblContentValue = new CustomLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = Color.FromHex("#7d7d7d"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = sourcePicker.Text
            };
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            lblContentValue.GestureRecognizers.Add(gestureRecognizer);
            var tmp = new CustomStackLayout(id, pageId)
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 3),
                Margin = new Thickness(0, 5, 0, 5)
            };
            tmp.Children.Add(lblContentValue);
            var container = tmp;

            if (Device.RuntimePlatform == "iOS")
            {
                container.Padding = new Thickness(5, 0);
            }
            return container;
        }
        /// <summary>
        /// Builds a centred "Change Password" title, three masked entries (old, new, confirm) keyed
        /// by their ids, and a bold "Save" button that calls actSubmit when given. No matching or
        /// validation between the entries happens here. The caller reads the three entries through
        /// the out parameters.
        /// </summary>
        public static CustomStackLayout BuildPasswordBox(out CustomEntryEx passwordEntry, out CustomEntryEx newPasswordEntry, out CustomEntryEx confirmPasswordEntry, Action actSubmit = null, string pageId = null)
        {
            var lbTitle = new CustomLabel()
            {
                Text = "Change Password",
                FontSize = 18,
                TextColor = Color.FromHex("#383838"),
                FontAttributes = FontAttributes.Bold,
                Margin = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            passwordEntry = BuildEntry(null, null, "OldPasswordEntry", pageId);
            passwordEntry.IsPassword = true;

            newPasswordEntry = BuildEntry(null, null, "NewPasswordEntry", pageId);
            newPasswordEntry.IsPassword = true;

            confirmPasswordEntry = BuildEntry(null, null, "NewPasswordConfirmEntry", pageId);
            confirmPasswordEntry.IsPassword = true;

            var submitButton = new CustomButton("SubmitButton", pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Text = "Save",
                FontAttributes = FontAttributes.Bold
            };
            if (actSubmit != null)
            {
                submitButton.Clicked += (s, e) =>
                {
                    actSubmit();
                };
            }
            // The single argument passed here is pageId, which selects a different
            // CustomStackLayout constructor from the two-argument form used elsewhere.
            var boundaryBox = new CustomStackLayout(pageId)
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 10, 0, 20)
            };
            boundaryBox.Children.Add(lbTitle);
            boundaryBox.Children.Add(passwordEntry);
            boundaryBox.Children.Add(newPasswordEntry);
            boundaryBox.Children.Add(confirmPasswordEntry);
            boundaryBox.Children.Add(submitButton);

            var container = boundaryBox;

            if (Device.RuntimePlatform == "iOS")
            {
                container.Padding = new Thickness(5, 0);
            }
            return container;
        }
        /// <summary>
        /// Same picker-label pattern as BuildCountryEntry, but returned as a padded horizontal row
        /// with no pageId. The label gets the picker's text once, and tapping focuses the picker on
        /// the main thread.
        /// </summary>
        public static CustomStackLayout BuildPickerEntry(CustomCountryPicker sourcePicker, out CustomLabel lblCountry, string id = null)
        {
            lblCountry = new CustomLabel()
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                TextColor = Color.FromHex("#7d7d7d"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = sourcePicker.Text
            };
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            lblCountry.GestureRecognizers.Add(gestureRecognizer);
            var tmp = new CustomStackLayout(id)
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 3),
                Margin = new Thickness(0, 5, 0, 5)
            };
            tmp.Children.Add(lblCountry);
            var container = tmp;

            if (Device.RuntimePlatform == "iOS")
            {
                container.Padding = new Thickness(5, 0);
            }
            return container;
        }

        /// <summary>
        /// Builds a yes/no row captioned by "Children14Label", with a vertical stack under it that
        /// holds an "Add" button. That stack is returned as childList so the caller can insert
        /// child rows, for example from BuildChildrenRow. No starts checked, and the outer
        /// container starts at a fixed height of 60.
        /// </summary>
        public static CustomStackLayout BuildChildrenListEntry(out CustomStackLayout childList, out CheckBox chkYes, out CheckBox chkNo, string id = null, Action<bool> actYesChecked = null, Action<bool> actNoChecked = null, Action addClicked = null, string pageId = null)
        {
            chkYes = CreateCheckBox("Yes", LayoutOptions.EndAndExpand);
            chkNo = CreateCheckBox("No", LayoutOptions.End);
            // Checked is set before the handlers are attached, so the default No does not reach
            // actNoChecked.
            chkNo.Checked = true;

            chkYes.WidthRequest = 70;
            chkNo.WidthRequest = 80;

            var btnAdd = new CustomButton("AddChildButton", pageId)
            {
                Text = "Add",
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 100,
                Margin = 10
            };
            if (addClicked != null)
            {
                btnAdd.Clicked += (s, e) =>
                {
                    addClicked();
                };
            }

            var btnContainer = new CustomStackLayout()
            {
                Spacing = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            btnContainer.Children.Add(btnAdd);

            // childList and btnContainer are the same object. Rows the caller adds to childList
            // appear with the Add button inside the container.
            childList = btnContainer;

            // 60 is used both for the outer container's initial HeightRequest and for the caption
            // row. Growing the container for added rows is left to the caller.
            var height = 60;
            int label14Height = height;
            var container = new CustomStackLayout(id, pageId)
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = height,
                Padding = 0,
                Spacing = 10,
                Margin = new Thickness(0, 5, 0, 5)
            };

            var tmp = new CustomStackLayout(id, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = label14Height,
                Padding = 0
            };
            tmp.Children.Add(new CustomLabel("Children14Label", pageId)
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                FontSize = 12,
                Margin = new Thickness(10, 0, 0, 0)
            });
            tmp.Children.Add(chkYes);
            tmp.Children.Add(chkNo);
            container.Children.Add(tmp);
            var contain = container;
            contain.Children.Add(childList);

            if (actYesChecked != null)
            {
                chkYes.CheckedChanged += (s, e) =>
                {
                    actYesChecked(e.Value);
                };
            }
            if (actNoChecked != null)
            {
                chkNo.CheckedChanged += (s, e) =>
                {
                    actNoChecked(e.Value);
                    // When No becomes checked, the container shrinks back to 60, the height of the
                    // caption row alone. This runs only if actNoChecked was supplied, since the
                    // handler is attached only then.
                    if (e.Value)
                    {
                        contain.HeightRequest = label14Height;
                    }
                };
            }

            return contain;
        }
        /// <summary>
        /// Builds one grey row for a child: full name, date of birth as day/month/year without zero
        /// padding, and a delete icon that calls action when given. childrenPerson.DOB must have a
        /// value, because .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public static CustomStackLayout BuildChildrenRow(ChildrenPerson childrenPerson, Action action = null, string pageId = null)
        {
            var img = new CustomImage("Child_Delete_Icon", pageId);

            if (action != null)
            {
                // The command ignores its parameter and just calls action. The row does not remove
                // itself, so the caller must do that.
                img.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(obj => action()) });
            }

            var container = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = new Thickness(10, 0),
                Margin = new Thickness(10, 0),
                BackgroundColor = Color.FromHex("#f6f6f6")
            };

            container.Children.Add(new CustomLabel()
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                Text = $"{childrenPerson.FirstName} {childrenPerson.LastName}"
            });
            // For a DOB on the 5th day of the 3rd month of year Y, this shows "5/3/Y".
            container.Children.Add(new CustomLabel()
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                Text = $"{childrenPerson.DOB.Value.Day}/{childrenPerson.DOB.Value.Month}/{childrenPerson.DOB.Value.Year}"
            });

            container.Children.Add(img);
            return container;
        }

        /// <summary>
        /// Same yes/no row as BuildChildrenListEntry, without the Add button or child list. No is
        /// checked before the callbacks are wired, so the default does not fire them.
        /// </summary>
        public static CustomStackLayout BuildChildrenEntry(out CheckBox chkYes, out CheckBox chkNo, string id = null, Action<bool> actYesChecked = null, Action<bool> actNoChecked = null, string pageId = null)
        {
            chkYes = CreateCheckBox("Yes", LayoutOptions.EndAndExpand);
            chkNo = CreateCheckBox("No", LayoutOptions.End);
            chkNo.Checked = true;

            chkYes.WidthRequest = 70;
            chkNo.WidthRequest = 80;

            if (actYesChecked != null)
            {
                chkYes.CheckedChanged += (s, e) =>
                {
                    actYesChecked(e.Value);
                };
            }
            if (actNoChecked != null)
            {
                chkNo.CheckedChanged += (s, e) =>
                {
                    actNoChecked(e.Value);
                };
            }

            var radioBoxContainer = new CustomStackLayout(id, null)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Margin = new Thickness(0, 5, 0, 5)
            };
            radioBoxContainer.Children.Add(new CustomLabel("Children14Label", pageId)
            {
                TextColor = Color.FromHex("#383838"),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Fill,
                FontSize = 12,
                Margin = new Thickness(10, 0, 0, 0)
            });
            radioBoxContainer.Children.Add(chkYes);
            radioBoxContainer.Children.Add(chkNo);
            return radioBoxContainer;
        }

        /// <summary>
        /// Builds a row with a 120×120 barcode scanner on the left and an HTML description taken
        /// from signupContent, if any. Hardware.IsGrantedCameraPermission gets a callback. When it
        /// returns true, the scanner is built at once and returned through scanner. When the
        /// callback later reports a grant, the row is cleared and rebuilt with a new scanner that
        /// is not returned through scanner. When the callback reports a refusal, the whole row is
        /// hidden.
        /// </summary>
        public static CustomStackLayout BuildReceiptScanBox(SignUpContentResponse signupContent, out ZXing.Net.Mobile.Forms.ZXingScannerView scanner, Action<ZXing.Result> actScan)
        {
            ZXingScannerView scannerView;
            var cameraBox = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = 0,
                ExtraHeight = 22,
                Margin = new Thickness(0, 5, 0, 5)
            };

            // A null signupContent or ReceiptUploadContent gives an empty description instead of
            // an exception.
            var labelDesc = new CustomHtmlLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 11,
                TextColor = Color.FromHex("#383838"),
                Text = signupContent?.ReceiptUploadContent?.WrappedByFontFamilyDiv() ?? ""
            };

            //  Permission
            scanner = null;
            // scanner stays null unless the permission check returns true right away.
            if (Hardware.IsGrantedCameraPermission((isGranted) =>
            {
                if (isGranted)
                {
                    cameraBox.Children.Clear();
                    CreateZXingScannerView(cameraBox, out scannerView, actScan);
                    cameraBox.Children.Add(labelDesc);
                }
                else
                {
                    cameraBox.IsVisible = false;
                }
            }))
            {
                // Only on this path does the caller receive a scanner instance to start, stop or
                // dispose.
                CreateZXingScannerView(cameraBox, out scannerView, actScan);
                scanner = scannerView;
            }
            // The description is always added after whatever the permission path built. On the
            // immediate path it therefore follows the scanner.
            cameraBox.Children.Add(labelDesc);

            return cameraBox;
        }
        /// <summary>
        /// Creates a 120×120 scanner that is already analysing, gives it the light grey border,
        /// forwards scan results to actScan on the main thread, and appends it to cameraBox.
        /// </summary>
        static void CreateZXingScannerView(CustomStackLayout cameraBox, out ZXingScannerView scanner, Action<ZXing.Result> actScan)
        {
            scanner = new ZXingScannerView()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 10, 0)
            };
            scanner.WidthRequest = 120;
            scanner.HeightRequest = 120;
            // IsAnalyzing is true from the start, so results can arrive as soon as the camera
            // preview runs, with no separate start call here.
            scanner.IsAnalyzing = true;
            var stroke = new BorderColorEffect()
            {
                Color = Color.FromHex("#dbdbdb"),
                BorderWidth = 1
            };
            scanner.Effects.Add(stroke);
            if (actScan != null)
            {
                // Each result is queued on the main thread, so actScan can touch views whatever
                // thread raises OnScanResult.
                scanner.OnScanResult += (result) =>
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        actScan(result);
                    });
            }
            cameraBox.Children.Add(scanner);
        }

        /// <summary>
        /// Builds a row with a date label of width 160 and a numeric "Amount" entry. The hidden
        /// DatePicker is limited to seven days before or after now and is returned without being
        /// placed in the layout. Tapping the label calls actDateSelect, which is expected to open
        /// the picker, and DateSelected forwards the new date.
        /// </summary>
        public static CustomStackLayout BuildTransactionAmountEntry(out DatePicker picker, out CustomLabel tranEntry, out CustomEntryEx amountEntry, string id = null, Action<DateTime> actDateSelected = null, Action actDateSelect = null, string labelId = null, string pageId = null)
        {
            // The bounds come from DateTime.Now with its time of day, so they are computed once at
            // build time and do not move while the page stays open.
            picker = new DatePicker()
            {
                IsVisible = false,
                MaximumDate = DateTime.Now.AddDays(7),
                MinimumDate = DateTime.Now.AddDays(-7)
            };
            if (actDateSelected != null)
            {
                picker.DateSelected += (s, e) =>
                {
                    actDateSelected(e.NewDate);
                };
            }

            tranEntry = new CustomLabel(labelId, pageId)
            {
                Margin = new Thickness(0, 0, 5, 0),
                TextColor = Color.FromHex("#7d7d7d"),
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 160
            };

            if (actDateSelect != null)
            {
                var gestureRecognizer = new TapGestureRecognizer();
                gestureRecognizer.Tapped += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        actDateSelect();
                    });
                };
                tranEntry.GestureRecognizers.Add(gestureRecognizer);
            }

            // No id is passed, so the "Amount" hint shows only through BuildEntry's rule, in a
            // transparent colour unless the caller changes it.
            amountEntry = BuildEntry("Amount", Keyboard.Numeric);
            amountEntry.Margin = 0;

            var container = new CustomStackLayout(id)
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 5),
                Padding = 0
            };
            container.Children.Add(tranEntry);
            container.Children.Add(amountEntry);

            return container;
        }

        /// <summary>
        /// Creates the consent checkbox, a consent text label with a tappable link, and Call,
        /// Email, Mail and SMS checkboxes stacked vertically in boxAgree. All are returned through
        /// out parameters. The returned container holds only the "Communication Preferences"
        /// heading, so the caller places boxAgree and the consent checkbox.
        /// </summary>
        public static CustomStackLayout BuildBoxMarketAdVertical(SignUpContentResponse result, out CheckBox chkAgreeMarket, out CheckBox chkEmail, out CheckBox chkSMS, out CheckBox chkMail, out CheckBox chkCall, out CustomStackLayout boxAgree, Action<bool> actCheckBoxTap = null, string id = null, bool showCheckBoxAd = true, Action<string> actTap = null, string pageId = null)
        {
            chkAgreeMarket = CreateCheckBox("", LayoutOptions.Start);
            chkAgreeMarket.WidthRequest = 30;

            if (actCheckBoxTap != null)
            {
                chkAgreeMarket.CheckedChanged += (s, e) =>
                {
                    actCheckBoxTap(e.Value);
                };
            }

            // Uses the server's consent text and link text when present, otherwise the Message
            // defaults.
            var marketAdText = result?.ContactConsent?.Text ?? Message.ContactConsent;
            var marketAdSpanText = result?.ContactConsent?.LinkText ?? Message.ContactConsent1;
            var marketingDesc = new CustomSpannableLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = Color.FromHex("#383838"),
                Text = marketAdText,
                HighLightText = showCheckBoxAd ? marketAdSpanText : ""
            };
            // Tapping the highlighted text passes the server's LinkContent to actTap. It may be
            // null when no content was returned.
            marketingDesc.SpannableOnClickedDelegate = view =>
            {
                actTap?.Invoke(result?.ContactConsent?.LinkContent);
            };
            chkEmail = CreateCheckBox("Email", LayoutOptions.FillAndExpand);
            chkSMS = CreateCheckBox("SMS", LayoutOptions.FillAndExpand);
            chkMail = CreateCheckBox("Mail", LayoutOptions.FillAndExpand);
            chkCall = CreateCheckBox("Call", LayoutOptions.FillAndExpand);

            var agreeMarketContainer = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            // With the consent checkbox shown, the options are indented by 37. Otherwise they
            // start flush.
            agreeMarketContainer.Margin = new Thickness(showCheckBoxAd ? 37 : 0, 5, 0, 0);

            agreeMarketContainer.Children.Add(chkCall);
            agreeMarketContainer.Children.Add(chkEmail);
            agreeMarketContainer.Children.Add(chkMail);
            agreeMarketContainer.Children.Add(chkSMS);
            agreeMarketContainer.Padding = new Thickness(10, 5);
            boxAgree = agreeMarketContainer;

            if ("iOS" == Device.RuntimePlatform)
            {
                boxAgree.Spacing = 5;
            }

            var marketingPrefLabel = new CustomLabel()
            {
                Text = "Communication Preferences",
                Margin = new Thickness(0, 10, 0, 0),
                TextColor = Color.FromHex("#383838"),
                FontSize = 14
            };

            // The horizontal container ends up with the heading label as its only child.
            var container5 = new CustomStackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.Transparent
            };
            container5.Children.Add(marketingPrefLabel);
            return container5;
        }

        /// <summary>
        /// Builds the horizontal consent row (an optional checkbox and the text with its link) and
        /// a separate row boxAgree with one checkbox for each contact option enabled in
        /// contactOption. Options not enabled stay null in their out parameters, so callers must
        /// null-check them. boxAgree starts hidden when the consent checkbox is shown. It is not
        /// added to the returned row, so the caller places it and shows it, for example from
        /// actCheckBoxTap.
        /// </summary>
        public static CustomStackLayout BuildBoxMarketAd(SignUpContentResponse result, out CheckBox chkAgreeMarket, out CheckBox chkEmail, out CheckBox chkSMS, out CheckBox chkMail, out CheckBox chkCall, out CustomStackLayout boxAgree, Action<bool> actCheckBoxTap = null, string id = null, bool showCheckBoxAd = true, Action<string> actTap = null, int contactOption = 1023, string pageId = null)
        {
            chkAgreeMarket = CreateCheckBox("", LayoutOptions.Start);
            chkAgreeMarket.WidthRequest = 30;
            // Every option out parameter starts as null and is replaced only when its flag is
            // present.
            chkMail = null;
            chkSMS = chkEmail = chkCall = null;

            if (actCheckBoxTap != null)
            {
                chkAgreeMarket.CheckedChanged += (s, e) =>
                {
                    actCheckBoxTap(e.Value);
                };
            }

            var marketAdText = result?.ContactConsent?.Text ?? Message.ContactConsent;
            var marketAdSpanText = result?.ContactConsent?.LinkText ?? Message.ContactConsent1;
            var marketingDesc = new CustomSpannableLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = Color.FromHex("#383838"),
                Text = marketAdText,
                HighLightText = showCheckBoxAd ? marketAdSpanText : "",
                SpannableOnClickedDelegate = view =>
                {
                    actTap?.Invoke(result?.ContactConsent?.LinkContent);
                }
            };

            // On Android the text gets a 7-unit left inset, but only when the checkbox is there
            // beside it.
            if (Device.RuntimePlatform == "Android" & showCheckBoxAd)
            {
                marketingDesc.Margin = new Thickness(7, 0, 0, 0);
            }
            // On iOS a tap anywhere on the text also calls actTap with the link content. This is
            // in addition to the span delegate.
            if (Device.RuntimePlatform == "iOS")
            {
                marketingDesc.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(obj => actTap?.Invoke(result?.ContactConsent?.LinkContent)) });
            }

            // Visible from the start only when there is no consent checkbox to reveal it.
            boxAgree = new CustomStackLayout(id, pageId)
            {
                IsVisible = !showCheckBoxAd,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(showCheckBoxAd ? 37 : 0, 5, 0, 0),
            };
            // An option is added only when all bits of its ContactOption flag are set in
            // contactOption. Options are added in the order Email, SMS, Mail, Call, and the labels
            // fall back to fixed English text when the Message value is null.
            if ((contactOption & ContactOption.Email) == ContactOption.Email)
            {
                chkEmail = CreateCheckBox(Message.Email ?? "Email", LayoutOptions.CenterAndExpand);
                boxAgree.Children.Add(chkEmail);
            }
            if ((contactOption & ContactOption.SMS) == ContactOption.SMS)
            {
                chkSMS = CreateCheckBox(Message.SMS ?? "SMS", LayoutOptions.CenterAndExpand);
                boxAgree.Children.Add(chkSMS);
            }
            if ((contactOption & ContactOption.Mail) == ContactOption.Mail)
            {
                chkMail = CreateCheckBox(Message.Mail ?? "Mail", LayoutOptions.CenterAndExpand);
                boxAgree.Children.Add(chkMail);
            }
            if ((contactOption & ContactOption.Call) == ContactOption.Call)
            {
                chkCall = CreateCheckBox(Message.Call ?? "Call", LayoutOptions.CenterAndExpand);
                boxAgree.Children.Add(chkCall);
            }
            // On iOS each option gets a fixed width of 80 and the row is fixed at 40 high with no
            // spacing or padding.
            if (Device.RuntimePlatform == "iOS")
            {
                foreach (var item in boxAgree.Children)
                {
                    item.WidthRequest = 80;
                }
                boxAgree.HeightRequest = 40;
                boxAgree.Spacing = 0;
                boxAgree.Padding = 0;
            }
            var container5 = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 5),
                ExtraHeight = 12,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // ExtraHeight is 12 on other platforms and 48 on iOS. It is a CustomStackLayout
            // setting applied to this row.
            if (Device.RuntimePlatform == "iOS")
            {
                container5.Spacing = 5;
                container5.ExtraHeight = 48;
            }
            // The consent checkbox is in the row only when showCheckBoxAd is true. Otherwise it is
            // still created and returned, but it is not shown.
            if (showCheckBoxAd)
            {
                container5.Children.Add(chkAgreeMarket);
            }
            container5.Children.Add(marketingDesc);
            return container5;
        }
        /// <summary>
        /// Builds the terms row: a checkbox and consent text whose link calls actTap with the
        /// section's LinkContent. The text comes from the first UserConsents entry, or from fixed
        /// fallback text when the list is missing or empty.
        /// </summary>
        public static CustomStackLayout BuildBoxTnC(SignUpContentResponse result, out CheckBox chkAgreeTnC, Action<string> actTap = null, string id = null)
        {
            chkAgreeTnC = CreateCheckBox("", LayoutOptions.Start);
            chkAgreeTnC.WidthRequest = 30;

            // The Count > 0 test keeps the index from being read on an empty list. A null list
            // gives null, the comparison is false, and section is null.
            var section = result?.UserConsents?.Count > 0 ? result?.UserConsents[0] : null;
            var tncAdText = section?.Text ?? "Agree to terms & conditions of the wt+ programme";
            var tncAdSpanText = section?.LinkText ?? "terms & conditions";
            var desc = new CustomSpannableLabel()
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 13,
                TextColor = Color.FromHex("#383838"),
                Text = tncAdText,
                HighLightText = tncAdSpanText,
                SpannableOnClickedDelegate = view =>
                {
                    actTap?.Invoke(section?.LinkContent);
                }
            };
            // As in BuildBoxMarketAd, iOS also gets a tap recognizer on the whole label that
            // passes the same LinkContent.
            if (Device.RuntimePlatform == "iOS")
            {
                desc.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(obj => actTap?.Invoke(section?.LinkContent)) });
            }
            var container5 = new CustomStackLayout(id)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5)
            };
            container5.Children.Add(chkAgreeTnC);
            container5.Children.Add(desc);
            return container5;
        }
        /// <summary>
        /// Builds the acknowledgement row from the second UserConsents entry, using fallback text
        /// when there are fewer than two. The linked text, if any, is highlighted, but tapping it
        /// does nothing.
        /// </summary>
        public static CustomStackLayout BuildBoxAcknowledge(SignUpContentResponse result, out CheckBox chkAcknowledge, string id = null)
        {
            chkAcknowledge = CreateCheckBox("", LayoutOptions.Start);
            chkAcknowledge.WidthRequest = 30;

            // Count > 1 is needed because index 1 is read. One consent entry alone leaves section
            // null and selects the fallback text.
            var section = result?.UserConsents?.Count > 1 ? result?.UserConsents[1] : null;
            var acknowledgeText = section?.Text ?? "I am not uploading any receipt. I acknowledge that I will not be able to upload any other receipt once my membership account is created";
            var acknowledgeSpanText = section?.LinkText ?? "";
            var desc = new CustomSpannableLabel()
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex("#383838"),
                FontSize = 13,
                HighLightText = acknowledgeSpanText,
                Text = acknowledgeText,
                SpannableOnClickedDelegate = view =>
                {
                }
            };
            var container5 = new CustomStackLayout(id)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5)
            };
            container5.Children.Add(chkAcknowledge);
            container5.Children.Add(desc);

            // iOS adds 24 of ExtraHeight, which this layout type uses.
            if (Device.RuntimePlatform == "iOS")
            {
                container5.ExtraHeight = 24;
            }
            return container5;
        }
        #endregion

        /// <summary>
        /// Creates a new CustomErrorLayout, returns it through the out parameter and builds the
        /// form around it with the overload that takes an existing error layout.
        /// </summary>
        public static ScrollView BuildProfileForm(IList<View> elements, out CustomErrorLayout layoutError, string id = null, string pageId = null)
        {
            // The assignment inside the argument list sets layoutError first, so the caller and
            // the form share the same instance.
            return BuildProfileFormNonCreateLayoutError(elements, layoutError = new CustomErrorLayout(), id, pageId);
        }

        /// <summary>
        /// Stacks the given views without spacing and puts them in an AbsoluteLayout together with
        /// layoutError, both sized to the full area. The whole is wrapped in a transparent
        /// ScrollView. Views are added in the order of the list.
        /// </summary>
        public static ScrollView BuildProfileFormNonCreateLayoutError(IList<View> elements, CustomErrorLayout layoutError, string id = null, string pageId = null)
        {
            // This label is never displayed. It is created only to read the Margin that the
            // "Margin"/"SignupPage" style gives, which becomes the form's padding.
            var label = new CustomLabel("Margin", "SignupPage");
            var boxScrolling = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = label.Margin,
                Spacing = 0
            };
            foreach (var item in elements)
            {
                boxScrolling.Children.Add(item);
            }

            // Both children use Rectangle(0, 0, 1, 1) with AbsoluteLayoutFlags.All, so each fills
            // the whole layout. layoutError is added second and is drawn on top of the fields.
            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            absoluteLayout.Children.Add(boxScrolling, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(layoutError, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var scrollContainer = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = absoluteLayout
            };
            scrollContainer.BackgroundColor = Color.Transparent;
            return scrollContainer;
        }
        /// <summary>
        /// Same overlay structure as BuildProfileFormNonCreateLayoutError, but with 20 units of
        /// spacing between views and fixed side padding of 5. The ScrollView copies the stack's
        /// background colour, which comes from its id and pageId.
        /// </summary>
        public static ScrollView BuildNewSignUpContent(IList<View> elements, CustomErrorLayout layoutError, string id = null, string pageId = null)
        {
            var boxScrolling = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5,0,5,0),
                Spacing = 20
            };
            foreach (var item in elements)
            {
                boxScrolling.Children.Add(item);
            }

            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            absoluteLayout.Children.Add(boxScrolling, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(layoutError, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var scrollContainer = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = absoluteLayout
            };
            scrollContainer.BackgroundColor = boxScrolling.BackgroundColor;
            return scrollContainer;
        }

        /// <summary>
        /// Same overlay structure for the invite form, with padding chosen by screen width. Width
        /// 375 or less gives 5,10,5,10, and a width of 414 gives 20,15,20,15. The ScrollView is
        /// centred vertically, so a short form sits in the middle of the page.
        /// </summary>
        public static ScrollView BuildInviteFormNonCreateLayoutError(IList<View> elements, CustomErrorLayout layoutError, string id = null, string pageId = null)
        {
            var boxScrolling = new CustomStackLayout(id, pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = App.ScreenWidth <= 375 ? new Thickness(5, 10, 5, 10) : new Thickness(20, 15, 20, 15),
                Spacing = 0
            };
            foreach (var item in elements)
            {
                boxScrolling.Children.Add(item);
            }

            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            absoluteLayout.Children.Add(boxScrolling, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(layoutError, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var scrollContainer = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = absoluteLayout
            };
            scrollContainer.BackgroundColor = Color.Transparent;
            return scrollContainer;
        }

        /// <summary>
        /// Overload that takes an existing error layout and no pageId. It uses the same width-based
        /// padding as the invite form and fills vertically with FillAndExpand, and the ScrollView
        /// takes the stack's background colour.
        /// </summary>
        public static ScrollView BuildProfileForm(IList<View> elements, CustomErrorLayout layoutError, string id = null)
        {
            var boxScrolling = new CustomStackLayout(id, null)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = App.ScreenWidth <= 375 ? new Thickness(5, 10, 5, 10) : new Thickness(20, 15, 20, 15),
                Spacing = 0
            };
            foreach (var item in elements)
            {
                boxScrolling.Children.Add(item);
            }

            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            absoluteLayout.Children.Add(boxScrolling, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(layoutError, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            var scrollContainer = new ScrollView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = absoluteLayout
            };
            scrollContainer.BackgroundColor = boxScrolling.BackgroundColor;
            return scrollContainer;
        }
        /// <summary>
        /// Feedback form variant. It uses a plain StackLayout padded with the "SignupPage" margin,
        /// puts the same error overlay above it, and returns a ScrollView with its default
        /// background.
        /// </summary>
        public static ScrollView BuildFeedbackForm(IList<View> elements, CustomErrorLayout layoutError, string id = null)
        {
            var label = new CustomLabel("Margin", "SignupPage");
            var boxScrolling = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = label.Margin,
                Spacing = 0
            };
            foreach (var item in elements)
            {
                boxScrolling.Children.Add(item);
            }

            var absoluteLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            absoluteLayout.Children.Add(boxScrolling, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(layoutError, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            return new ScrollView()
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = absoluteLayout
            };
        }

        /// <summary>
        /// Returns an empty transparent label of the given height, used as a vertical spacer
        /// between form rows.
        /// </summary>
        public static Label BuildBreakSpace(int height)
        {
            var container = new Label
            {
                HeightRequest = height,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };
            return container;
        }

        /// <summary>
        /// Builds a CustomCheckBox with black 12-point text, the given label and a Code value that
        /// the caller can read back. On Android, except in the old-version packages, it uses the
        /// "Futura Book.ttf" font. iOS centres it vertically at 20 units high.
        /// </summary>
        public static CustomCheckBox CreateCustomCheckBox(string text, LayoutOptions horizalOpt, string value)
        {
            string fontName = "";
            bool isOldVersion = false;
            string packageName = Wallet.Helpers.Hardware.GetPackageName();
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan"))
            {
                isOldVersion = true;
            }
            // fontName stays empty on iOS and in old-version packages, and the empty check below
            // then keeps the checkbox's default font.
            if (!isOldVersion && Device.RuntimePlatform == "Android")
            {
                fontName = "Futura Book.ttf";
            }
            var checkBox = new CustomCheckBox()
            {
                HorizontalOptions = horizalOpt,
                TextColor = Color.Black,
                FontSize = 12,
                DefaultText = text,
                Code = value
            };
            if (!string.IsNullOrEmpty(fontName))
            {
                checkBox.FontName = fontName;
            }
            if (Device.RuntimePlatform == "iOS")
            {
                checkBox.VerticalOptions = LayoutOptions.Center;
                checkBox.HeightRequest = 20;
            }
            return checkBox;
        }

        /// <summary>
        /// Shared factory for every XLabs CheckBox in this class. It uses light grey 12-point text
        /// with the given label and horizontal option. On iOS it also gets a fixed height of 20,
        /// vertical centring and 8 units of vertical margin.
        /// </summary>
        public static CheckBox CreateCheckBox(string text, LayoutOptions horizalOpt)
        {
            var checkBox = new CheckBox()
            {
                HorizontalOptions = horizalOpt,
                TextColor = Color.FromHex("#e3e3e3"),
                FontSize = 12,
                DefaultText = text
            };
            // Only iOS gets these size and margin settings. On other platforms the checkbox keeps
            // its own measured height.
            if (Device.RuntimePlatform == "iOS")
            {
                checkBox.VerticalOptions = LayoutOptions.Center;
                checkBox.HeightRequest = 20;
                checkBox.Margin = new Thickness(0, 8);
            }
            return checkBox;
        }
    }
}
