/*
 * Shows a feedback form built at run time from a form definition the view model loads, fills its
 * inputs from a saved draft, the logged-in user's profile or preset text, and turns the inputs
 * back into a list of item-code/value pairs for sending or for a WhatsApp message. The controls
 * list is handed to LayoutHelper.BuildUIElements_FeedBack when the form is built, and every later
 * read or write of input walks it, so filling, validating and collecting only work once
 * BuildFeedbackForm has run on the view model's FormFields. Draft state lives on App.Instance
 * (SubmitFeedbackFields, StoreInfoDynamicForm, CountryText, isResetCachedData) and is shared
 * between OnAppearing, OnDisappearing and FeedbackFinished. After a successful submit
 * FeedbackFinished clears that state and swaps the whole content for a thank-you view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Xamarin.Forms;

namespace Wallet.Views
{
    /// <summary>
    /// Implements IFeedbackView itself, and GetMvvmView returns this same instance, so the view
    /// model's calls back into the view land on this page.
    /// </summary>
    public class FeedBackPage :HeaderBasePage<IFeedbackView, FeedBackViewModel>, IFeedbackView
    {
        /// <summary>
        /// When true, leaving the page does not save a draft, a logged-in user gets profile data
        /// instead of the draft, and a saved country is replaced by App.Instance.CountryText in
        /// LoadDraftData.
        /// </summary>
        public bool IsOpenPageFromProfile { get; set; }
        /// <summary>
        /// Every CustomLabel and CustomButton built here passes this key, along with its own name,
        /// to look up its text and style.
        /// </summary>
        protected override string pageId => "FeedBackPage";

        /// <summary>
        /// One entry per form input. The value of the first subview decides which kind of input it
        /// is (entry, editor or picker), and list order is the order of fields in the body sent.
        /// </summary>
        private List<ControlContainer> controls = new List<ControlContainer>();
        private CustomErrorLayout errorLayout;
        private ScrollView scrollView;
        /// <summary>
        /// Replaced by viewModel.FormFields in BuildFeedbackForm. The first field whose DisplayType
        /// is TextArea also carries the store and WhatsApp data read by the helpers below.
        /// </summary>
        private IList<DynamicForm> formFields = new List<DynamicForm>();
        private double topTitleHeight = 30;
        /// <summary>
        /// The four preset texts below fill the form in LoadDataConfig and LoadLoggedUserInfo. In
        /// LoadDraftData a non-empty subject, comment or category preset takes priority over the
        /// saved draft value.
        /// </summary>
        public string CommentText { get; set; } = "";
        public string SubjectText { get; set; } = "";
        public string CategoryText { get; set; } = "";
        public string EmailText { get; set; } = "";

        private CustomLabel noRecordLabel;

        public override IFeedbackView GetMvvmView() { return this; }

        private bool isNewStyle = false;
        private Label lbTopTitle;

        /// <summary>
        /// Relies on lbTopTitle, which BuildContentContainer creates, and must run before
        /// BuildScrollView for the title to be moved into the form as its first field.
        /// </summary>
        public void ShowNewStyle()
        {
            isNewStyle = true;
            lbTopTitle.IsVisible = false;
            headerBarLayout.IsShowMenu = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The country text only applies while the page is open, so it is cleared on every
            // exit.
            App.Instance.CountryText = "";

            // FeedbackFinished sets isResetCachedData, so a form that was just sent is not written
            // back as a draft. Pages opened from the profile never save one.
            if (!App.Instance.isResetCachedData && !IsOpenPageFromProfile)
            {
                SaveDraftData();
            }
        }

        public override void CallBackUpdateHeight()
        {
            base.CallBackUpdateHeight();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // After WhatsApp was used the page keeps its current form and values; reloading the
            // definition here would rebuild the inputs.
            if (viewModel.IsSent_WhatsApp)
            {
                return;
            }
            // Cleared so that the next exit saves a draft again, after a finished submit had set
            // it.
            App.Instance.isResetCachedData = false;

            // The configured text of this label is the argument to GetFormDefinition; the label
            // itself is never added to the page.
            var FbConfig = new CustomLabel("StoreGeneralItemLabel", pageId);
            await viewModel.GetFormDefinition(FbConfig.Text);

            // Cases: logged in with a draft and not from profile loads the draft; logged in
            // otherwise fetches user info; a guest with a draft loads the draft; a guest from
            // profile with no draft gets the preset texts; a guest with neither is left empty.
            if (App.Instance.AppSettings.IsUserLoggedIn())
            {
                if (App.Instance.SubmitFeedbackFields != null && !IsOpenPageFromProfile)
                {
                    LoadDraftData();
                }
                else
                {
                    await viewModel.GetLoggedUserInfo();
                }
            }
            else
            {
                if (App.Instance.SubmitFeedbackFields != null)
                {
                    LoadDraftData();
                }
                else if (IsOpenPageFromProfile)
                {
                    LoadDataConfig();
                }
            }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            this.SizeChanged += (sender, e) =>
            {
            };

            // Built only to read the background colour configured for this page's layout.
            var mainBgLayout = new CustomAbsoluteLayout("FeedBack_Layout", pageId);
            mainContainerLayout.BackgroundColor = mainBgLayout.BackgroundColor;

            // Top Title
            contentContainer.VerticalOptions = LayoutOptions.FillAndExpand;

            // The title is added first, so it stays above the scroll view that BuildScrollView
            // adds later.
            BuildTopTitleView();
        }

        private void BuildTopTitleView()
        {
            lbTopTitle = new CustomLabel("Feedback_TopTitle", pageId)
            {
                HeightRequest = topTitleHeight,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            contentContainer.Children.Add(lbTopTitle);
        }

        /// <summary>
        /// Builds the form inputs, the version label and the submit button into one scroll view. It
        /// can run more than once, so the previous scroll view is taken out first to keep only one
        /// form on the page.
        /// </summary>
        private void BuildScrollView()
        {
            // A new error layout for each build, shared by the built elements and the scroll view
            // so validation messages show inside this form.
            errorLayout = new CustomErrorLayout();

            if (scrollView != null)
                contentContainer.Children.Remove(scrollView);

            // In the new style the top title is hidden, so the same configured title text goes
            // into the form as a label field at index 0, with a fixed ID and no caption.
            if(isNewStyle)
            {
                var customLabel = new CustomLabel("Feedback_TopTitle", pageId);

                DynamicForm customForm = new DynamicForm();
                customForm.ID = "eb6c6288-2c48-465d-9438-450ea671e9ea";
                customForm.Field = "HeaderLableInfo";
                customForm.Caption = customLabel.Text?.ToUpper();
                customForm.ShowCaption = false;
                customForm.DisplayType = DisplayType.Label;

                formFields.Insert(0, customForm);
            }

            // The helper receives the controls list along with the fields, and its submit callback
            // goes to the same handler as the button below.
            var elements = LayoutHelper.BuildUIElements_FeedBack(formFields, errorLayout, controls, pageId, async (sender, e) =>
            {
                await HandleSubmitButtonClicked(sender, e);
            });

            // Used only for its configured text; the real button takes its style from the login
            // page's sign-in button.
            var lbButton = new CustomButton("SubmitButton", pageId);
            var submitButton = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0, 15, 0, 0),
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                Text = lbButton.Text,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };

            var lbVersion = new CustomLabel("Feedback_VersionLabel", pageId);
            // Message.VersionText is a format string whose placeholder gets the app version.
            lbVersion.Text = string.Format(Message.VersionText, Hardware.GetAppVersion());
            lbVersion.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lbVersion.HorizontalTextAlignment = TextAlignment.Center;
            lbVersion.Margin = new Thickness(0, 10);

            elements.Add(lbVersion);

            submitButton.Clicked += async (s, e) =>
            {
                await HandleSubmitButtonClicked(s, e);
            };

            elements.Add(submitButton);

            // The version label and the submit button were added last, so they end up at the
            // bottom of the scrolled content.
            scrollView = UserEntryCell.BuildFeedbackForm(elements, errorLayout);

            contentContainer.Children.Add(scrollView);
        }

        /// <summary>
        /// Both submit paths end here. Validation and sending are left to the view model.
        /// </summary>
        async Task HandleSubmitButtonClicked(object sender, EventArgs e)
        {
            await viewModel.SubmitFeedbackAsync();
        }

        /// <summary>
        /// Called after a successful send. It wipes the draft and store info and sets the reset
        /// flag before the page is left, so OnDisappearing does not save the sent form again.
        /// </summary>
        public void FeedbackFinished()
        {
            App.Instance.isResetCachedData = true;
            App.Instance.SubmitFeedbackFields = null;
            App.Instance.StoreInfoDynamicForm = null;

            headerBarLayout.IsVisible = false;
            lbTopTitle.IsVisible = false;
            contentContainer.BackgroundColor = Color.White;
            mainContainerLayout.BackgroundColor = Color.White;

            // The "dalviLix" theme uses a cream background on the thank-you screen; every other
            // theme uses white.
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                contentContainer.BackgroundColor = Color.White;
                mainContainerLayout.BackgroundColor = Color.White;
            }
            else
            {
                contentContainer.BackgroundColor = Color.FromHex("#FFFBF5");
                mainContainerLayout.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            var thankYouView = this.CreateThankYouView();
            // Clear drops the title, the form and any empty-state label, so the thank-you view is
            // the only content left.
            contentContainer.Children.Clear();
            contentContainer.Children.Add(thankYouView);
        }

        /// <summary>
        /// Heading, message and Done button, stacked with no spacing and centred vertically. Its
        /// background follows the same theme check as the page in FeedbackFinished.
        /// </summary>
        private CustomStackLayout CreateThankYouView()
        {
            var container = new CustomStackLayout(null)
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Margin = new Thickness(16, 0),
                Spacing = 0
            };

            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                container.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                container.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            //Heading
            var lblHeading = new CustomLabel("ThankYou_Heading", pageId);
            lblHeading.HorizontalTextAlignment = TextAlignment.Center;
            lblHeading.FontSize = 26;
            container.Children.Add(lblHeading);

            //Message
            var lblMessage = new CustomLabel("ThankYou_Message", pageId);
            lblMessage.Margin = new Thickness(0, 4, 0, 32);
            lblMessage.HorizontalTextAlignment = TextAlignment.Center;
            lblMessage.FontSize = 15;
            container.Children.Add(lblMessage);

            // Done Button
            var lbDone = new CustomButton("DoneButton", pageId);
            // Styled like the login page's sign-in button. If the DoneButton text is missing or
            // empty, the caption falls back to "Done".
            var btnDone = new CustomButton("SignInButton", "LoginPage")
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.FromHex(ThemeManager.ConvertBlackToGreenColor_Button("#000000")),
                Text = string.IsNullOrEmpty(lbDone.Text) ? "Done" : lbDone.Text,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.1)
            };

            btnDone.Clicked += (s, e) =>
            {
                // Clicks go to the view model through TapManager.AllowOneShortDuration, not
                // straight to DoneButtonClickedHandler.
                TapManager.GetInstance().AllowOneShortDuration(() =>
                {
                    viewModel.DoneButtonClickedHandler(s, e);
                });
            };
            container.Children.Add(btnDone);
            return container;
        }


        /// <summary>
        /// Fills inputs from the preset texts. Entries match on "email" and "subject", any editor
        /// gets the comment, and only the "category" picker is set; other inputs are left as they
        /// are.
        /// </summary>
        public void LoadDataConfig()
        {
            foreach (var control in controls)
            {
                // With no subviews, FirstOrDefault gives a default pair whose Value is null, so
                // every cast fails and the control is skipped.
                var entry = control.Subviews.FirstOrDefault().Value as CustomEntryEx;
                if (entry != null)
                {
                    if ("email".Equals(entry.ControlId))
                    {
                        entry.Text = EmailText;
                    }
                    else if ("subject".Equals(entry.ControlId))
                    {
                        entry.Text = SubjectText;
                    }
                    continue;
                }

                var customEditor = control.Subviews.FirstOrDefault().Value as CustomEditor;
                if (customEditor != null)
                {
                    customEditor.Text = CommentText;
                    continue;
                }

                var picker = control.Subviews.FirstOrDefault().Value as CustomCountryPicker;
                if (picker != null)
                {
                    if ("category".Equals(picker.ControlId))
                    {
                        LoadDataToPicker(picker, CategoryText);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Fills the form from viewModel.UserInfo plus the preset texts. The name entry gets first
        /// and last name joined by a space, for example "Ann" and "Lee" give "Ann Lee", and a
        /// missing UserInfo gives a single space.
        /// </summary>
        public void LoadLoggedUserInfo()
        {
            foreach (var control in controls)
            {
                var entry = control.Subviews.FirstOrDefault().Value as CustomEntryEx;
                if (entry != null)
                {
                    if ("name".Equals(entry.ControlId))
                    {
                        entry.Text = $"{viewModel.UserInfo?.FirstName ?? ""} {viewModel.UserInfo?.LastName ?? ""}";
                    }
                    else if ("mobile".Equals(entry.ControlId))
                    {
                        entry.Text = viewModel.UserInfo?.MobileNumber ?? "";
                    }
                    else if ("email".Equals(entry.ControlId))
                    {
                        entry.Text = viewModel.UserInfo?.Email ?? "";
                    }
                    else if ("subject".Equals(entry.ControlId))
                    {
                        entry.Text = SubjectText;
                    }
                    continue;
                }

                var customEditor = control.Subviews.FirstOrDefault().Value as CustomEditor;
                if (customEditor != null)
                {
                    customEditor.Text = CommentText;
                    continue;
                }

                var picker = control.Subviews.FirstOrDefault().Value as CustomCountryPicker;
                if (picker != null)
                {
                    if ("country".Equals(picker.ControlId))
                    {
                        // The country comes from App.Instance.CountryText, not from the user
                        // profile.
                        LoadDataToPicker(picker, App.Instance.CountryText);
                    }
                    else if ("category".Equals(picker.ControlId))
                    {
                        LoadDataToPicker(picker, CategoryText);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Selects the first item that equals the text, ignoring case. For example "billing" picks
        /// "Billing" at index 2. Empty text or no match leaves the current selection unchanged.
        /// </summary>
        private void LoadDataToPicker(CustomCountryPicker picker, string defautText)
        {
            if (!string.IsNullOrEmpty(defautText))
            {
                int currentIndex = -1;
                for (int i = 0; i < picker.Items.Count; i++)
                {
                    if (defautText.ToLower().Equals(picker.Items[i].ToLower()))
                    {
                        currentIndex = i;
                        break;
                    }
                }

                if (currentIndex != -1)
                {
                    picker.SelectedIndex = currentIndex;
                }
            }
        }

        /// <summary>
        /// For each control, walks the saved fields until one has an ItemCode equal to the
        /// control's ControlId, then writes the value and stops with break. Controls with no
        /// matching saved field keep their value.
        /// </summary>
        private void LoadDraftData()
        {
            var contactUsFields = App.Instance.SubmitFeedbackFields;

            foreach (var control in controls)
            {
                foreach (var submitField in contactUsFields)
                {
                    var entry = control.Subviews.FirstOrDefault().Value as CustomEntryEx;
                    if (entry != null)
                    {
                        if (entry.ControlId.Equals(submitField.ItemCode))
                        {
                            if ("subject".Equals(entry.ControlId))
                            {
                                // A non-empty SubjectText wins over the draft; otherwise the saved
                                // subject is used.
                                if (string.IsNullOrEmpty(SubjectText))
                                {
                                    entry.Text = submitField.ItemValue;
                                    break;
                                }
                                entry.Text = SubjectText;
                            }
                            else
                            {
                                entry.Text = submitField.ItemValue;
                            }
                            break;
                        }
                    }
                    else
                    {
                        var editor = control.Subviews.FirstOrDefault().Value as CustomEditor;
                        if (editor != null)
                        {
                            if (editor.ControlId.Equals(submitField.ItemCode))
                            {
                                // The comment follows the same rule: CommentText if set, otherwise
                                // the draft text.
                                if (string.IsNullOrEmpty(CommentText))
                                {
                                    editor.Text = submitField.ItemValue;
                                    break;
                                }
                                editor.Text = CommentText;
                                break;
                            }
                        }
                        else
                        {
                            var picker = control.Subviews.FirstOrDefault().Value as CustomCountryPicker;
                            if (picker != null)
                            {
                                if (picker.ControlId.Equals(submitField.ItemCode))
                                {
                                    if (picker.ControlId.Equals("country"))
                                    {
                                        // From the profile, a non-empty CountryText overrides the
                                        // saved country. Matching ignores case, and if nothing
                                        // matches the index becomes -1, which clears the selection
                                        // instead of keeping the draft value.
                                        if (IsOpenPageFromProfile)
                                        {
                                            if (string.IsNullOrEmpty(App.Instance.CountryText))
                                            {
                                                picker.SelectedItem = submitField.ItemValue;
                                                break;
                                            }

                                            int currentIndex = -1;
                                            for (int i = 0; i < picker.Items.Count; i++)
                                            {
                                                if (App.Instance.CountryText.ToLower().Equals(picker.Items[i].ToLower()))
                                                {
                                                    currentIndex = i;
                                                    break;
                                                }
                                            }
                                            picker.SelectedIndex = currentIndex;
                                            break;

                                        }
                                        else
                                        {
                                            picker.SelectedItem = submitField.ItemValue;
                                            break;
                                        }

                                    }
                                    else if (picker.ControlId.Equals("stores") && App.Instance.StoreInfoDynamicForm != null)
                                    {
                                        UpdateStoreInfoControl();
                                        picker.SelectedItem = App.Instance.StoreInfoDynamicForm.StoreName;
                                        break;
                                    }
                                    else
                                    {
                                        // Any other picker, such as category, uses CategoryText
                                        // over the draft. Unlike LoadDataToPicker, a miss here
                                        // sets the index to -1.
                                        if (string.IsNullOrEmpty(CategoryText))
                                        {
                                            picker.SelectedItem = submitField.ItemValue;
                                            break;
                                        }
                                        int currentIndex = -1;
                                        for (int i = 0; i < picker.Items.Count; i++)
                                        {
                                            if (CategoryText.ToLower().Equals(picker.Items[i].ToLower()))
                                            {
                                                currentIndex = i;
                                                break;
                                            }
                                        }
                                        picker.SelectedIndex = currentIndex;
                                        break;
                                    }
                                }
                                continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first TextArea field gets the saved store info; the loop stops after it.
        /// </summary>
        private void UpdateStoreInfoControl()
        {
            foreach (var formField in formFields)
            {
                if (formField.DisplayType == DisplayType.TextArea)
                {
                    formField.UpdateStoreInfoDynamicForm(App.Instance.StoreInfoDynamicForm);
                    break;
                }
            }
        }

        /// <summary>
        /// Saves the current inputs and store info on App.Instance so OnAppearing can restore them
        /// next time.
        /// </summary>
        private void SaveDraftData()
        {
            App.Instance.SubmitFeedbackFields = CreateSendFeedbackBody();
            App.Instance.StoreInfoDynamicForm = GetStoreInfoDynamicForm();
        }

        /// <summary>
        /// This helper and the three after it all hand off to the first TextArea field. With no
        /// such field they return false, "" or null.
        /// </summary>
        public bool IsSelectedWhatsApp()
        {
            foreach (var formField in formFields)
            {
                if (formField.DisplayType == DisplayType.TextArea)
                {
                    return formField.IsSelectedWhatsApp();
                }
            }
            return false;
        }

        public string GetStoreName()
        {
            foreach (var formField in formFields)
            {
                if (formField.DisplayType == DisplayType.TextArea)
                {
                    return formField.GetStoreName();
                }
            }
            return "";
        }

        public StoreInfoDynamicForm GetStoreInfoDynamicForm()
        {
            foreach (var formField in formFields)
            {
                if (formField.DisplayType == DisplayType.TextArea)
                {
                    return formField.GetStoreInfoDynamicForm();
                }
            }
            return null;
        }

        public string GetStoreSelectedValue()
        {
            foreach (var formField in formFields)
            {
                if (formField.DisplayType == DisplayType.TextArea)
                {
                    return formField.GetStoreSelectedValue();
                }
            }
            return "";
        }

        /// <summary>
        /// Builds the WhatsApp text from the current inputs. Each {key} in the template is replaced
        /// by the value whose ItemCode equals key, and unknown keys stay as written. For example
        /// "Name: {name} {x}" with name "Ann Lee" gives "Name: Ann Lee {x}".
        /// </summary>
        public string ComposeWhatsAppMsg()
        {
            IList<SubmitFeedbackField> contactUsFields = CreateSendFeedbackBody();

            string template = "Name: {name}\nMobile: {mobile}\nEmail: {email}\nSubject: {subject}\nComments: {comments}";
            // A WhatsApp_Template that is visible in the app config replaces the default template.
            if (App.Instance.appConfig.IsVisibleControl("WhatsApp_Template", pageId))
            {
                var whatsAppTemplate = new CustomLabel("WhatsApp_Template", pageId);
                template = whatsAppTemplate.Text;
            }

            // ToDictionary throws if two fields share an ItemCode, so each control needs its own
            // ID.
            var replacements = contactUsFields
                .ToDictionary(pair => pair.ItemCode,
                              pair => pair.ItemValue);

           // The lazy .*? makes "{a}{b}" two separate matches instead of one long key running from
           // the first brace to the last.
           string redText = Regex.Replace(template, "\\{(?<key>.*?)\\}",
             match =>
             {
                 var key = match.Groups["key"].Value;
                 string replace;
                 if (!replacements.TryGetValue(key, out replace))
                 {
                     return match.Value;
                 }
                 return replace;
             });

            return redText;
        }

        /// <summary>
        /// Makes one field per control, in control order, pairing ControlId with the typed text.
        /// The "stores" picker reports GetStoreSelectedValue instead of its visible item, and a
        /// picker with nothing selected gives a null value.
        /// </summary>
        public IList<SubmitFeedbackField> CreateSendFeedbackBody()
        {
            IList<SubmitFeedbackField> contactUsFields = new List<SubmitFeedbackField>();

            foreach (var control in controls)
            {
                var contactUsField = new SubmitFeedbackField();
                var entry = control.Subviews.FirstOrDefault().Value as CustomEntryEx;
                if (entry != null)
                {
                    contactUsField.ItemCode = entry.ControlId;
                    contactUsField.ItemValue = entry.Text;
                }
                else
                {
                    var editor = control.Subviews.FirstOrDefault().Value as CustomEditor;
                    if (editor != null)
                    {
                        contactUsField.ItemCode = editor.ControlId;
                        contactUsField.ItemValue = editor.Text;
                    }
                    else
                    {
                        var picker = control.Subviews.FirstOrDefault().Value as CustomCountryPicker;
                        if (picker != null)
                        {
                            contactUsField.ItemCode = picker.ControlId;
                            if (picker.ControlId.Equals("stores"))
                            {
                                contactUsField.ItemValue = GetStoreSelectedValue();
                            }
                            else
                            {
                                contactUsField.ItemValue = picker.SelectedItem?.ToString();
                            }
                        }
                    }
                }

                contactUsFields.Add(contactUsField);
            }


            // Every "_entry" is removed from each code, for example "mobile_entry" becomes
            // "mobile". These stripped codes are what drafts are stored under and what WhatsApp
            // template keys must use.
            foreach (SubmitFeedbackField submitField in contactUsFields)
            {
                if (submitField.ItemCode.Contains("_entry"))
                {
                    submitField.ItemCode = submitField.ItemCode.Replace("_entry", "");
                }
            }

            return contactUsFields;
        }

        /// <summary>
        /// Checks only required controls. isValid is reset per control and each failing control
        /// adds to errorCount, so the result is false if any one fails. error.Message is always the
        /// field-required text.
        /// </summary>
        public bool Validate(out Error error)
        {
            bool isValid = true;
            error = new Error();
            error.Message = Message.FieldRequireError;
            int errorCount = 0;

            foreach (var control in controls)
            {
                if (control.FormObject.Required)
                {
                    var v1 = control.Subviews.FirstOrDefault().Value;
                    var entry = v1 as CustomEntryEx;
                    if (entry != null && control.Container is Layout)
                    {
                        entry.HideBorderError();
                        // Empty-text check first; only when it passes is the text checked against
                        // the form object's Value by ValidateString.
                        isValid = ValidateHelper.ValidateControl_DataEmpty(true, entry, (msg) =>
                        {
                            entry.ShowBorderError(msg);
                        });

                        if (isValid)
                        {
                            string errMsg = null;
                            isValid = ValidateHelper.ValidateString(entry.Text, out errMsg, control.FormObject.Value);
                            if (!isValid)
                            {
                                entry.ShowBorderError(errMsg);
                            }
                        }
                    }
                    else
                    {
                        // Editors get only the empty check, with no format rule.
                        var editor = v1 as CustomEditor;
                        if (editor != null && control.Container is Layout)
                        {
                            editor.HideBorderError();
                            isValid = ValidateHelper.ValidateControl_DataEmpty(true, editor, (msg) =>
                            {
                                editor.ShowBorderError(msg);
                            });
                        }
                        else
                        {
                            bool isMobileValidated = false;

                            // A mobile field is a composite made of a code picker, a label and an
                            // entry, found by the subview keys "picker1", "label1" and "entry1".
                            var pickerCode = control.Subviews["picker1"] as CustomMobileCodePicker;
                            if (pickerCode != null)
                            {
                                var mobileLabel = control.Subviews["label1"] as CustomLabel;
                                if (mobileLabel != null)
                                {
                                    var pickerCodeContainer = control.Container as Layout;
                                    if (pickerCodeContainer != null)
                                    {
                                        var mobileEntry = control.Subviews["entry1"] as CustomEntryEx;
                                        if (mobileEntry != null)
                                        {
                                            isValid = ValidateHelper.ValidateControl(isValid, () =>
                                            {
                                                // For the code picker, index 0 counts as no choice,
                                                // while general pickers below use -1.
                                                bool err = pickerCode.SelectedIndex == 0;
                                                return new Error
                                                {
                                                    ErrorCode = err ? 1 : 0,
                                                    Message = err ? Message.FieldRequireError : ""
                                                };
                                            }, msg =>
                                            {
                                                errorLayout.ShowError(mobileLabel, msg,
                                                    pickerCodeContainer, true, true); ;
                                            }
                                            );

                                            // The code-picker result is passed in as the first
                                            // argument, and the phone number is checked against
                                            // the chosen code's value.
                                            isValid = ValidateHelper.ValidateControl(isValid, () =>
                                            {
                                                string errMsg = string.Empty;
                                                isValid = ValidateHelper.ValidatePhoneNumber(mobileEntry.Text, pickerCode.Value, out errMsg);
                                                return new Error
                                                {
                                                    ErrorCode = !isValid ? 1 : 0,
                                                    Message = !isValid ? errMsg : ""
                                                };
                                            }, msg =>
                                            {
                                                errorLayout.ShowError(mobileEntry, msg,
                                                    pickerCodeContainer, true, false); ;
                                            }
                                            );

                                            isMobileValidated = true;
                                        }
                                    }
                                }
                            }

                            // Any required control that is not the mobile composite is treated as
                            // a general picker, and it is only checked when its container is a
                            // CustomStackLayout.
                            if (!isMobileValidated)
                            {
                                var v2 = control.Subviews.FirstOrDefault().Value;
                                var generalPicker = v2 as CustomCountryPicker;
                                if (generalPicker != null )
                                {
                                    var generalPickerContainer = control.Container as CustomStackLayout;
                                    if (generalPickerContainer != null)
                                    {
                                        generalPickerContainer.HideLineError();
                                        isValid = ValidateHelper.ValidateControl(true, () =>
                                        {
                                            bool err = generalPicker.SelectedIndex == -1;
                                            return new Error
                                            {
                                                ErrorCode = err ? 1 : 0,
                                                Message = err ? Message.FieldRequireError : ""
                                            };
                                        }, msg =>
                                        {
                                            generalPickerContainer.ShowLineError(msg);
                                        }
                                        );
                                    }
                                }
                            }
                        }
                    }

                    if (!isValid)
                    {
                        errorCount++;
                    }
                }
            }


            if (errorCount > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Must run after the view model has loaded FormFields. An empty definition shows the
        /// empty-state label, builds no form and leaves controls empty.
        /// </summary>
        public void BuildFeedbackForm()
        {
            formFields = viewModel.FormFields;
            if (formFields.Count == 0)
            {
                ShowEmptyUI();
                return;
            }

            BuildScrollView();
        }

        /// <summary>
        /// Any earlier empty-state label is removed first so repeated calls show only one.
        /// </summary>
        public void ShowEmptyUI()
        {
            if (noRecordLabel != null)
            {
                contentContainer.Children.Remove(noRecordLabel);
            }

            noRecordLabel = new CustomLabel("NoRecordLabel", pageId)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            contentContainer.Children.Add(noRecordLabel);
            noRecordLabel.Text = Message.FeedBack_EmptyForms;
            noRecordLabel.IsVisible = true;
        }
    }
}
