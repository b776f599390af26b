/*
 * Builds a consent block: a row holding an optional agreement checkbox beside a stack of formatted
 * consent paragraphs, followed by a contact-preferences view. The type of that preferences view is
 * picked from app config flags and from whether the block sits on the sign-up screen. Consent text
 * and link text from the sign-up response are split on '|' and paired by index. Each pair becomes
 * a label whose link segment is underlined and tappable, and tapping it reports the id and the
 * link content through actTap. Ticking the checkbox shows the preferences view. AgreeAd combines
 * the checkbox state with the preference items, using the same config flags that chose the view.
 */
using System;
using Wallet.Helpers;
using Wallet.Models.Network.Responses;
using Wallet.Views.CustomControl;
using Wallet.Views.ViewCells;
using XLabs.Forms.Controls;
using Xamarin.Forms;

namespace Wallet.Views.Custom
{
    public class MarketAdBoxView : CustomStackLayout
    {
        public XLabs.Forms.Controls.CheckBox  AgreeMarketCheckBox { get; set; }

        /// <summary>
        /// When false, the checkbox is never added to the row, is pre-ticked, and is ignored by
        /// AgreeAd.
        /// </summary>
        private bool showCheckBoxAd = true;

        private CustomStackLayout mainCheckBoxRow;
        /// <summary>
        /// Receives one label per consent paragraph from AddParagraph, so it must exist before the
        /// paragraph loop runs.
        /// </summary>
        public CustomStackLayout layoutAdLb;

        public bool AgreeAd
        {
            get { return IsAgreedWithAtLeastOneOption(); }
        }

        /// <summary>
        /// Returns false whenever no config branch applies, because the flag starts false. For
        /// example, with the picker flag set and three items holding true, false and true, all
        /// items are answered, so the result depends only on the checkbox.
        /// </summary>
        private bool IsAgreedWithAtLeastOneOption()
        {
            bool isAgreedWithAtLeastOneOption = false;

            // && binds tighter than ||, so this reads as checkbox-flag OR group-flag OR (checkbox
            // hidden AND radio flag off); the first branch wins even when the picker or radio flag
            // is also set.
            if (App.Instance.appConfig.IsSignUpCheckBoxShow || App.Instance.appConfig.IsSignUpGroupShow ||
                !showCheckBoxAd && (!App.Instance.appConfig.IsSignUpRadioBtnShow))
            {
                // An item counts only when Checked holds true; null and false are both treated as
                // not agreed.
                foreach (var prefItem in ContactPreferencesView.GetContactPrefItems())
                {
                    if (prefItem.Checked.HasValue)
                    {
                        if (prefItem.Checked.Value)
                        {
                            isAgreedWithAtLeastOneOption = true;
                            break;
                        }
                    }
                }
            }

            else if (App.Instance.appConfig.IsSignUpPickerShow)
            {
                // Picker mode needs every item answered, whether yes or no, instead of at least
                // one yes.
                isAgreedWithAtLeastOneOption = true;
                foreach (var prefItem in ContactPreferencesView.GetContactPrefItems())
                {
                    if (!prefItem.Checked.HasValue)
                    {
                        isAgreedWithAtLeastOneOption = false;
                        break;
                    }
                }

                if (!AgreeMarketCheckBox.Checked)
                    isAgreedWithAtLeastOneOption = false;
            }
            else if (App.Instance.appConfig.IsSignUpRadioBtnShow)
            {
                // Radio mode uses the same rule as picker mode: any unanswered (null) item fails
                // the check.
                isAgreedWithAtLeastOneOption = true;
                foreach (var prefItem in ContactPreferencesView.GetContactPrefItems())
                {
                    if (!prefItem.Checked.HasValue)
                    {
                        isAgreedWithAtLeastOneOption = false;
                        break;
                    }
                }

                if (!AgreeMarketCheckBox.Checked)
                    isAgreedWithAtLeastOneOption = false;
            }
            else if(App.Instance.appConfig.IsSignUpGroupTabShow)
            {
                // Tab mode does not inspect the items at all.
                isAgreedWithAtLeastOneOption = true;
            }
            // A hidden checkbox counts as ticked here, so only the preference result matters in
            // that case.
            return (AgreeMarketCheckBox.Checked || !showCheckBoxAd) && isAgreedWithAtLeastOneOption;
        }

        /// <summary>
        /// Ensures the row height is copied from the paragraph stack only once, on the first size
        /// change after it has a real height.
        /// </summary>
        bool adLabelRelayouted = false;

        private void AddParagraph(string _contentText, string _underlineText, string _linkText,string viewId , Action<string,string> actTap = null)
        {
            var newCheckboxLabel = new CustomLabel("CheckBoxLabel", "CommonPage")
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(0, 0, 0, getContactConsentLabel_FixPaddingBottom())

            };
            // Created only so the bold style's font family can be read for link spans.
            var fakeLb = new CustomLabel("CheckBoxBoldLabel", "CommonPage");

            var formatText = new FormattedString();
            if (!string.IsNullOrEmpty(_underlineText) && _contentText.Contains(_underlineText))
            {
                _contentText = _contentText.Replace(_underlineText, "^[l]" + _underlineText + "^");
            }
            // Set to true by the loop whenever any segment is a link, and read later by the tap
            // command.
            bool isCanClick = false;
            foreach (var s in _contentText?.Split('^'))
            {
                var s_new = s;
                var underline = false;
                var isBold = false;
                if (!string.IsNullOrEmpty(s_new) && s_new.Contains("[l]"))
                {
                    isCanClick = true;
                    underline = true;
                    isBold = true;
                    s_new = s_new.Replace("[l]", "");
                }

                // Link segments are drawn black with the bold font; all other segments keep the
                // plain label's colour and font.
                formatText.Spans.Add(new Span()
                {
                    FontSize = newCheckboxLabel.FontSize,
                    TextColor = isBold || underline ?  Color.Black : newCheckboxLabel.TextColor,
                    Text = s_new,
                    TextDecorations = underline ? TextDecorations.Underline : TextDecorations.None,
                    FontFamily = isBold || underline ? fakeLb.FontFamily :newCheckboxLabel.FontFamily,
                });
            }

            newCheckboxLabel.FormattedText = formatText;

            var linkTap = new TapGestureRecognizer();

            // The recognizer covers the whole label, not just the link span. A tap does nothing
            // unless a link segment exists and link content is non-empty.
            linkTap.Command = new Command((obj) =>
            {
                if (isCanClick)
                {
                    if (!string.IsNullOrEmpty(_linkText))
                        actTap?.Invoke(viewId , _linkText);
                }
            });

            newCheckboxLabel.GestureRecognizers.Add(linkTap);
            layoutAdLb.Children.Add(newCheckboxLabel);
        }

        /// <summary>
        /// Reads an integer from the Text of a label styled by controlID on the profile page. Any
        /// exception, including a failed parse, falls back to defaultVal.
        /// </summary>
        private int getValue(string controlID , int defaultVal)
        {
            int value = defaultVal;
            try
            {
                var smallResolutionLabel = new CustomLabel(controlID, "MyProfilePage");
                value = int.Parse(smallResolutionLabel.Text);
            }
            catch (Exception)
            {
                value = defaultVal;
            }
            return value;
        }

        /// <summary>
        /// With the fallback values, screens up to 480 wide get 30 of bottom padding and wider
        /// screens get 10. For example, a content width of 400 gives 30. The style labels can
        /// override all three numbers.
        /// </summary>
        private int getContactConsentLabel_FixPaddingBottom()
        {
            int smallResolution = getValue("SmallResolution", 480) ;
            int bottom_small = getValue("ContactConsentLabel_FixPaddingBottom_Small" , 30) ;
            int bottom = getValue("ContactConsentLabel_FixPaddingBottom" , 10) ;
            if(App.ContentWidth <= smallResolution)
                {
                bottom = bottom_small;
                }
            return bottom;
        }

        /// <summary>
        /// Builds the paragraphs first, then the preferences view, then the row, and attaches the
        /// checkbox handler last.
        /// </summary>
        public MarketAdBoxView(SignUpContentResponse signUpContent, string id = null, bool showCheckBoxAd = true , Action<string,string> actTap = null ,
            string pageId = null ,string contactPrefsId = null,bool isSignUpView = true) : base(null, null)
        {
            // Runs after construction, by which time mainCheckBoxRow has been assigned later in
            // this constructor. The row is sized to the measured paragraph height and laid out
            // again.
            this.SizeChanged += (o, e) =>
            {
                if (!adLabelRelayouted && layoutAdLb != null && layoutAdLb.Height > 0)
                {
                    adLabelRelayouted = true;
                    mainCheckBoxRow.HeightRequest = layoutAdLb.Height;
                    this.ForceLayout();
                }
            };

            this.Spacing = 0;
            this.VerticalOptions = LayoutOptions.StartAndExpand;

            this.showCheckBoxAd = showCheckBoxAd;

            AgreeMarketCheckBox = UserEntryCell.CreateCheckBox("", LayoutOptions.Start);
            AgreeMarketCheckBox.WidthRequest = 30;
            // Falls back to built-in message texts when the response has no contact-consent data.
            var prefText = signUpContent?.ContactConsent?.Text ?? Message.ContactConsent;
            var agreeMarketText =  signUpContent?.ContactConsent?.LinkText ?? Message.ContactConsent1;
            // Passed as viewId to every paragraph, and so to actTap.
            var marketAdStringUnderline = id ?? "";

            layoutAdLb = new CustomStackLayout
            {
                Spacing = 0,
            };

            // The number of paragraphs comes from the main text; underline parts are matched by
            // index, and extra underline parts are never used.
            var listString = prefText?.Split('|') ;

            var listUnderLineString = agreeMarketText?.Split('|');

            // The same link content is shared by every paragraph.
            var linkText = signUpContent?.ContactConsent?.LinkContent;

            for (int i=0 ; i<listString.Length ; i++)
            {
                var normalText = i >= listString.Length ? "" : listString[i];
                var underLineText = i >= listUnderLineString.Length ? "" : listUnderLineString[i];

                AddParagraph(normalText, underLineText, linkText , marketAdStringUnderline , actTap);

            }
            ContactPreferencesView = null;

            // Left indent for the preferences view; it is reset to 0 only for the plain box type
            // off the sign-up screen when the checkbox is hidden.
            int paddingLeft = 37;

            // Off the sign-up screen the flags are tried as group, then tab, then plain box. On it
            // they are tried as checkbox, picker, radio, group, then plain box. The first flag
            // that is set wins.
            if(!isSignUpView )
            {

                if (App.Instance.appConfig.IsSignUpGroupShow)
                {
                    ContactPreferencesView = new ContactPrefGroupView("ContactPreferencesBox1", pageId, signUpContent, false);
                }
                else if(App.Instance.appConfig.IsSignUpGroupTabShow)
                        {
                    ContactPreferencesView = new ContactPrefTabView("ContactPreferencesBox1", pageId, signUpContent, false);
                }
                else
                {
                    ContactPreferencesView = new ContactPreferencesBoxView("ContactPreferencesBox", pageId, signUpContent, false);

                    paddingLeft = showCheckBoxAd ? 37 : 0;
                }
            }
            else
            {
                if (App.Instance.appConfig.IsSignUpCheckBoxShow)
                {
                    ContactPreferencesView = new ContactPreferencesBoxView("ContactPreferencesBox", pageId, signUpContent, false);
                }
                else if (App.Instance.appConfig.IsSignUpPickerShow)
                {
                    ContactPreferencesView = new ContactPreferencesPickerView("ContactPreferencesBox", pageId, signUpContent, false);
                    ContactPreferencesView.BackgroundColor = Color.Transparent;
                }
                else if (App.Instance.appConfig.IsSignUpRadioBtnShow)
                {
                    ContactPreferencesView = new ContactPreferencesRadioBtnView("ContactPreferencesBox", pageId, signUpContent, false);
                    ContactPreferencesView.BackgroundColor = Color.Transparent;
                }
                else if (App.Instance.appConfig.IsSignUpGroupShow)
                {
                    ContactPreferencesView = new ContactPrefGroupView("ContactPreferencesBox1", pageId, signUpContent, false);
                }
                else
                {
                    ContactPreferencesView = new ContactPreferencesBoxView("ContactPreferencesBox", pageId, signUpContent, false);
                }
            }      

            // While the checkbox is shown, preferences start hidden; without it, they are visible
            // from the start.
            ContactPreferencesView.showCheckBoxAd = showCheckBoxAd;
            ContactPreferencesView.IsVisible = !showCheckBoxAd;
            if (!showCheckBoxAd)
            {
                // This runs before the CheckedChanged handler is attached, so it changes no
                // visibility.
                AgreeMarketCheckBox.Checked = true;
            }

            ContactPreferencesView.Margin = new Thickness(paddingLeft, 10, 0, 10); ;

            mainCheckBoxRow = new CustomStackLayout("MarketAgreeOptionBackground", pageId)
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing =  5
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                mainCheckBoxRow.Spacing = 5;
                mainCheckBoxRow.ExtraHeight = 52;
            }
            // The checkbox column is added only when the checkbox is shown.
            if (showCheckBoxAd)
            {
                var checkBoxHb = new CustomStackLayout
                {
                    VerticalOptions = LayoutOptions.Start
                };
                checkBoxHb.Children.Add(AgreeMarketCheckBox);
                mainCheckBoxRow.Children.Add(checkBoxHb);
            }

            var checkBoxRightSide = new CustomStackLayout
            {
                Spacing = 0
            };
            checkBoxRightSide.Children.Add(layoutAdLb);
            // Without the checkbox column, the paragraphs are pulled 8 units left.
            checkBoxRightSide.Margin = new Thickness(!showCheckBoxAd ? -8 : 0, 0, 0, 0);

            mainCheckBoxRow.Children.Add(checkBoxRightSide);

            this.Children.Add(mainCheckBoxRow);
            this.Children.Add(ContactPreferencesView);

            // Unticking hides the preferences view again, but the items keep their values.
            AgreeMarketCheckBox.CheckedChanged += (s, e) =>
            {
                ContactPreferencesView.IsVisible = e.Value;
            };
        }

        /// <summary>
        /// Null until the constructor assigns it; AgreeAd reads its items.
        /// </summary>
        public ContactPreferencesView ContactPreferencesView { get; private set; }

    }
}
