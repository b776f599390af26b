/*
 * Renders one inbox message row: a subject with new, expand and collapse icons, a body in which
 * web links become tappable spans, an optional image with an action button or underlined link, and
 * a send date. The constructor builds every view once, and the build order matters: the rich
 * layout must exist before its detail children are added, and RenderCell must create the row
 * before any binding change. Most visibility is bound to MessageInfo properties, while
 * OnBindingContextChanged sets the read state, the body text, the icons and the background, then
 * asks the list to remeasure. Taps go either to the supplied action or to the shared message
 * action handler, which receives the currently bound message.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Wallet.ActionsHandler;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Wallet.Views.ViewCells
{
    public class MessageCell : ViewCell
    {
        private StackLayout _row;
        private int paddingVertical = 25;
        private CustomLabel subjectLabel;

        private CustomLabel contentBody;
        private CustomLabel sendDateLabel;

        private CustomImage iconNew;
        private CustomImage iconExpand;
        private CustomImage iconCollapse;

        private CustomStackLayout _richLayout;
        private CustomImage _image;
        private CustomButton _button;

        private CustomLabel _lbHyperLink;

        private string pageId = "";

        /// <summary>
        /// Callback for taps on the body; it also takes over link taps while the message is
        /// collapsed.
        /// </summary>
        System.Action<MessageInfo> action;
        /// <summary>
        /// The message currently bound, kept so the button and link tap handlers always act on the
        /// latest binding of a recycled cell.
        /// </summary>
        MessageInfo data;

        /// <summary>
        /// True shows the action as an underlined text link; false shows it as a bordered button.
        /// </summary>
        bool IsMessageItemActionIsLinkButton;

        /// <summary>
        /// The Build calls must run in this order: BuildDetailRichContent returns early if
        /// BuildRichContent has not yet created _richLayout.
        /// </summary>
        public MessageCell(bool _IsMessageItemActionIsLinkButton, string pageId, System.Action<MessageInfo> _action)
        {
            IsMessageItemActionIsLinkButton = _IsMessageItemActionIsLinkButton;
            action = _action;
            this.pageId = pageId;
            BuildLabelContent();
            BuildIcons();
            BuildRichContent();
            BuildDetailRichContent();
            View = RenderCell();
        }

        private void BuildLabelContent()
        {
            subjectLabel = new CustomLabel("Label_Subject", pageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
            };

            contentBody = new CustomLabel("Label_Content", pageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
            };

            sendDateLabel = new CustomLabel("Label_Content", pageId)
            {
                HorizontalTextAlignment = TextAlignment.Start,
            };

            // The body's Text binding is shown only until setupContent assigns FormattedText from
            // ContentShort or ContentFull. The send date is visible only while the message is
            // expanded.
            subjectLabel.SetBinding(Label.TextProperty, "Subject");
            contentBody.SetBinding(Label.TextProperty, "ContentShort");
            sendDateLabel.SetBinding(Label.TextProperty, "ContentSendDate");
            sendDateLabel.SetBinding(VisualElement.IsVisibleProperty, "IsExpand");
        }

        private void BuildDetailRichContent()
        {
            // Without the rich layout there is nowhere to add the image and action, so nothing is
            // built.
            if (_richLayout == null) return;

            _image = new CustomImage()
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = App.ScreenWidth - paddingVertical * 2,
                HeightRequest = 200
            };

            _richLayout.Children.Add(_image);
            _image.SetBinding(Image.SourceProperty, "Image");
            _image.SetBinding(VisualElement.IsVisibleProperty, "IsShowImage");

            // Both branches bind their text to ActionText and their visibility to IsShowButton,
            // and both pass the bound message to the shared action handler through TapManager.
            if (!IsMessageItemActionIsLinkButton)
            {
                _button = new CustomButton("SignInButton", "LoginPage")
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Blue,
                    TextColor = Color.Blue,
                    BorderWidth = 1,
                    CornerRadius = 5,
                    HeightRequest = 35,
                    FontSize = 14,
                    Padding = new Thickness(0, 0)
                };
                _button.Clicked += (s, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(
                        () =>
                        {
                            MessageInfoActionsHandler.getInstance().OnProcess(data);
                        });
                };

                _richLayout.Children.Add(_button);
                _button.SetBinding(Button.TextProperty, "ActionText");
                _button.SetBinding(VisualElement.IsVisibleProperty, "IsShowButton");
            }
            else
            {
                _lbHyperLink = new CustomLabel()
                {
                    FontFamily = WalletExtension.DeviceFontFamilyValue("Futura PT Heavy"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Blue,
                    TextDecorations = TextDecorations.Underline,
                    FontSize = 14
                };
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (s, e) =>
                {
                    TapManager.GetInstance().AllowOneShortDuration(
                        () =>
                        {
                            MessageInfoActionsHandler.getInstance().OnProcess(data);
                        });
                };
                _lbHyperLink.GestureRecognizers.Add(tapGesture);
                _richLayout.Children.Add(_lbHyperLink);
                _lbHyperLink.SetBinding(Label.TextProperty, "ActionText");
                _lbHyperLink.SetBinding(VisualElement.IsVisibleProperty, "IsShowButton");
            }
        }

        private void BuildRichContent()
        {
            _richLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 10, 0, 0),
            };
            // The image, button and link all sit in this layout, so collapsing the message hides
            // all of them together.
            _richLayout.SetBinding(VisualElement.IsVisibleProperty, "IsExpand");
        }

        private void BuildIcons()
        {
            iconNew = new CustomImage("MessageInbox_New", pageId)
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 16, 0),
                HeightRequest = 12 //iOS: Fix visible in label height
            };
            iconCollapse = new CustomImage("MessageInbox_Collapse", pageId)
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 12 //iOS: Fix visible in label height
            };
            iconExpand = new CustomImage("MessageInbox_Expand", pageId)
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                HeightRequest = 12 //iOS: Fix visible in label height
            };
        }

        bool isValidate(string content)
        {
            return content.Contains("https://") || content.Contains("http://") || content.Contains("www.");
        }

        /// <summary>
        /// Turns the text into spans by marking each link candidate with "^[l]" before it and "^"
        /// after it, then splitting on '^'. Each piece that starts with the marker and passes the
        /// regex becomes a blue underlined, tappable span; all other pieces keep the body's colour
        /// and size.
        /// </summary>
        private void setupContent(MessageInfo msgInfo, string content)
        {
            #region hyperlink
            var formattedString = new FormattedString();

            // Words are split on single spaces only, so punctuation attached to a link, such as a
            // trailing comma, stays part of the candidate.
            var listMatchedHyperLinks = content.Split(' ')
                                            .Where((item) => isValidate(item))
                                            .ToList();

            foreach (var _hyperLink in listMatchedHyperLinks)
            {
                content = content.Replace(_hyperLink, "^[l]" + _hyperLink + "^");
            }
            var _spitterList = content?.Split('^');
            foreach (var _str in _spitterList)
            {
                string _text = _str;

                bool _isHyperLink = false;
                if (!string.IsNullOrEmpty(_text))
                {
                    if (_text.Contains("[l]"))
                    {
                        _text = _text.Replace("[l]", "");
                        // After the marker is removed, the piece must still match this pattern; a
                        // piece that fails it is shown as plain text with the marker stripped.
                        var regex = new Regex(@"^((http|https|www)://)?([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&\*\(\)_\-\=\+\\\/\?\.\:\;\'\,]*)?$");
                        if (regex.IsMatch(_text))
                            _isHyperLink = true;
                    }
                }

                var span = new Span
                {
                    FontSize = contentBody.FontSize,
                    TextColor = _isHyperLink ? Color.Blue : contentBody.TextColor,
                    Text = _text,
                    TextDecorations = _isHyperLink ? TextDecorations.Underline : TextDecorations.None,
                };

                formattedString.Spans.Add(span);

                if (_isHyperLink)
                {
                    var tapGesture = new TapGestureRecognizer();
                    tapGesture.Tapped += async (s, e) => {
                        try
                        {
                            // While the message is collapsed, a link tap goes to the action (the
                            // same one used for body taps) instead of opening the browser. The URL
                            // opens externally only when the message is expanded or no action was
                            // supplied.
                            if (action != null && !msgInfo.IsExpand)
                            {
                                action.Invoke(msgInfo);
                                return;
                            }
                            await Browser.OpenAsync(span.Text, BrowserLaunchMode.External);
                        }
                        catch (System.Exception)
                        {
                        }
                    };
                    span.GestureRecognizers.Add(tapGesture);
                }
            }
            contentBody.FormattedText = formattedString;
            #endregion
            var tapGesture1 = new TapGestureRecognizer();
            tapGesture1.Tapped += (s, e) => {
                if (action != null)
                {
                    action.Invoke(msgInfo);
                }

            };
            // Clearing first stops recycled cells from gathering one tap recognizer per binding,
            // which would invoke the action several times for one tap.
            contentBody.GestureRecognizers.Clear();
            contentBody.GestureRecognizers.Add(tapGesture1);
        }

        /// <summary>
        /// Runs whenever a recycled cell gets a new message. It relies on _row, which exists
        /// because RenderCell is called in the constructor.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                MessageInfo msgInfo = (MessageInfo)BindingContext;
                data = msgInfo;
                iconNew.IsVisible = !msgInfo.IsRead;
                // The wider right margin while unread leaves room for the new-message icon at the
                // end of the subject line.
                subjectLabel.Margin = new Thickness(0, 0, !msgInfo.IsRead ? 37 : 12, 0);
                setupContent(msgInfo, msgInfo.IsExpand ? msgInfo.ContentFull : msgInfo.ContentShort);
                iconExpand.IsVisible = msgInfo.IsExpand;
                iconCollapse.IsVisible = !msgInfo.IsExpand;
                _row.BackgroundColor = msgInfo.IsExpand ? Color.White : Color.FromHex("F2F2F2");
                // Expanding or collapsing changes how much content the cell shows, so the list is
                // asked to remeasure its height.
                ForceUpdateSize();
            }
        }

        private View RenderCell()
        {
            var subjectLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // The subject sizes to its text. All three icons span the full width and align to the
            // end, overlapping in one 18-high strip; only their visibility decides which show.
            subjectLayout.Children.Add(subjectLabel, new Rectangle(0, 0, AbsoluteLayout.AutoSize, 1), AbsoluteLayoutFlags.HeightProportional);
            subjectLayout.Children.Add(iconCollapse, new Rectangle(0, 0, 1, 18), AbsoluteLayoutFlags.WidthProportional);
            subjectLayout.Children.Add(iconExpand, new Rectangle(0, 0, 1, 18), AbsoluteLayoutFlags.WidthProportional);
            subjectLayout.Children.Add(iconNew, new Rectangle(0, 0, 1, 18), AbsoluteLayoutFlags.WidthProportional);
            // The bottom padding is 20 on iOS and 5 elsewhere, while the top padding is 10 on
            // every platform.
            int heightFixValue = Device.RuntimePlatform == Device.iOS ? 20 : 5;
            _row = new StackLayout
            {
                BackgroundColor = Color.FromHex("F2F2F2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(paddingVertical, 10, paddingVertical, heightFixValue), //iOS: Fix synmetric padding
                Spacing = 0
            };

            _row.Children.Add(subjectLayout);
            _row.Children.Add(contentBody);
            _row.Children.Add(_richLayout);
            _row.Children.Add(sendDateLabel);

            var cellLayout = new StackLayout
            {
                Margin = 0,
                Padding = 0,
                Spacing = 0,
                Children =
                {
                    _row,
                    new BoxView //Line Divider
                    {
                        VerticalOptions = LayoutOptions.End,
                        HeightRequest = 1,
                        Color = Color.FromHex("BABABA")
                    }
                }
            };

            return cellLayout;
        }
    }
}
