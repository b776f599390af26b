/*
 * Builds and validates form screens from server-described field definitions (DynamicForm) and
 * applies per-page display settings to custom controls. The three BuildUI methods walk a field
 * list in order, route each field to a builder by its display type, and return the views to place
 * on the page. Each builder also records a ControlContainer holding the field, its outer view and
 * named inner views. ValidateData and ValidateData_SignUpStep2 later read those containers back by
 * the same names, so both sides must agree on the keys. The static PageConfigs field is shared
 * between ApplyDisplayConfig and TextForId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CarouselView.FormsPlugin.Abstractions;
using Wallet.Models;
using Wallet.Utils;
using Wallet.Views;
using Wallet.Views.Custom;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;
using Xamarin.Forms;
using ZXing.QrCode.Internal;
using CustomControl = Wallet.Views.CustomControl;

namespace Wallet.Helpers
{
    /// <summary>
    /// Static helpers and extension methods shared by every page that renders a dynamic form; they
    /// keep no state except PageConfigs.
    /// </summary>
    public static class LayoutHelper
    {

        /// <summary>
        /// Last page-config list used by ApplyDisplayConfig; every call overwrites it. TextForId
        /// reads it without reloading, so it reflects whichever list the most recent
        /// ApplyDisplayConfig call used.
        /// </summary>
        public static List<PageConfig> PageConfigs;

        /// <summary>
        /// Shows or hides one custom control and sets its text from the page config that matches
        /// its PageId and ControlId. With no list passed, the app-wide App.Instance.PageConfigs is
        /// used.
        /// </summary>
        public static void ApplyDisplayConfig(this ICustomControl control, List<PageConfig> pageConfigs = null)
        {
            PageConfigs = pageConfigs ?? App.Instance.PageConfigs;
            // With no configs loaded the control keeps its current visibility and text.
            if (PageConfigs == null) return;
            // Controls that lack either id cannot be matched to a config entry, so they are forced
            // visible instead of being left in an unknown state.
            if (string.IsNullOrEmpty(control.ControlId) || string.IsNullOrEmpty(control.PageId))
            {
                var uiView = control as View;
                if (uiView != null) uiView.IsVisible = true;
                return;
            }

            // No config for this page leaves the control untouched, including its visibility.
            if (!PageConfigs.TryGetValue(control.PageId, out var config)) return;

            if (config.Elements == null) return;

            // The element entry supplies both the visibility flag and the text definition; a
            // control with no entry keeps its defaults.
            if (config.Elements.TryGetValue(control.ControlId, out var element))
            {
                if (control is View)
                {
                    var uiView = control as View;

                    uiView.IsVisible = element.IsVisible;
                    // Text is applied only in the View branch, after visibility has been set.
                    ApplyTextContent(control, element.TextContent);
                }
                else if (control is Layout)
                {
                    var uiView = control as Layout;
                    uiView.IsVisible = element.IsVisible;
                }
            }
        }


        /// <summary>
        /// Looks up the configured text for a control on a page using the PageConfigs list stored
        /// by the last ApplyDisplayConfig call. Returns "" when the page, the element, the text
        /// definition, its Value or its Name is missing.
        /// </summary>
        public static string TextForId(string controlId, string pageId)
        {
            if (PageConfigs.TryGetValue(pageId, out var config))
            {
                if (config.Elements == null) return "";
                if (config.Elements.TryGetValue(controlId, out var element))
                {
                    if (string.IsNullOrEmpty(controlId))
                        return "";
                    var tex = element.TextContent;
                    if (tex != null)
                    {
                        // A text entry counts only when both Name and Value are set, matching what
                        // ApplyTextContent requires before it writes a property.
                        if (string.IsNullOrEmpty(tex.Value) || string.IsNullOrEmpty(tex.Name))
                            return "";
                        // Config text holds escape sequences as literal characters; the
                        // two-character backslash-n and backslash-r sequences become real line
                        // breaks, so "Line1\nLine2" typed in the config shows on two lines.
                        return tex.Value.Replace("\\n", "\n").Replace("\\r", "\r");
                    }
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Writes configured text into the control property named by textContent.Name, using
        /// reflection. Only string properties are written; any other property type is silently
        /// ignored.
        /// </summary>
        public static void ApplyTextContent(ICustomControl control, TextDef textContent)
        {
            if (string.IsNullOrEmpty(control.ControlId)) return;
            // The value for the current language code is preferred; when ValueFrom finds nothing
            // for that language, the plain Value is used.
            var originalText = WalletExtension.ValueFrom(textContent?.ValueLang, AppSettings.Instance.CurrentLanguageCode) ??
                               textContent?.Value;
            // Both a property name and some text are needed; either missing leaves the control
            // unchanged.
            if (string.IsNullOrEmpty(textContent?.Name) ||
                string.IsNullOrEmpty(originalText))
                return;

            // GetRuntimeProperty resolves the name at run time, so a name in the config that
            // matches no property on the control's type returns null and the method stops.
            var propertyInfo = control.GetType().GetRuntimeProperty(textContent.Name);
            if (propertyInfo == null) return;
            try
            {
                // Escape sequences are expanded the same way as in TextForId before the value is
                // assigned.
                if (propertyInfo.PropertyType == typeof(string))
                {
                    var str = originalText.Replace("\\n", "\n");
                    str = str.Replace("\\r", "\r");
                    propertyInfo.SetValue(control, str);
                }
            }
            catch (Exception e)
            {
                // A failing setter is reported through the app's exception report instead of being
                // rethrown, so one bad config entry cannot stop a page from rendering.
                App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                App.Instance.SendExceptionReport();
            }
        }

        /// <summary>
        /// Walks a layout tree depth-first and applies display config to every ICustomControl it
        /// reaches, descending into nested layouts and into the content of scroll views. No config
        /// list is passed, so each call falls back to App.Instance.PageConfigs and also resets the
        /// shared PageConfigs field.
        /// </summary>
        public static void ApplyVisibleRecursively(Layout<View> view = null)
        {
            foreach (var element in view.Children)
            {
                if (element is Layout<View>)
                {
                    // Children are processed before the layout itself is checked below, so a
                    // layout that is also a custom control gets its own settings after its
                    // descendants.
                    ApplyVisibleRecursively(element as Layout<View>);
                }
                else if (element is ScrollView)
                {
                    // A ScrollView is not a Layout<View>; its single Content is unwrapped so
                    // controls inside scrolling areas are reached too.
                    if ((element as ScrollView).Content is Layout<View> scrollContent)
                        ApplyVisibleRecursively(scrollContent);
                }

                if (element is ICustomControl)
                {
                    ApplyDisplayConfig(element as ICustomControl);
                }
            }
        }

        /// <summary>
        /// Resolves the control id for a sub-view of a field from the key Field_controlTypeIndex in
        /// SubviewIds; for Field "email", type "entry" and index 1 the key is "email_entry1". When
        /// there is no such entry, or it has no value, the field name itself is used as the id.
        /// </summary>
        static string GetSubViewIds(DynamicForm element, string controlType, int index = 1)
        {
            KeyVal keyValSubview = null;
            if (element.SubviewIds != null && element.SubviewIds.Count > 0)
            {
                try
                {
                    element.SubviewIds.TryGetValue(
                        $"{element.Field}_{controlType}{index}",
                        out keyValSubview);
                }
                catch (Exception e)
                {
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();
                }
            }
            // The fallback to element.Field means the builders always get a usable id, even for
            // fields without sub-view mapping.
            return keyValSubview?.Value?.ToString() ?? element.Field;
        }

        /// <summary>
        /// Returns the error text for a key in the current language. It looks up
        /// App.Instance.ErrorMessages by the "Key" field, then the language list by the "Lang"
        /// field. The order of preference is the language-specific value, then the entry's plain
        /// Value, then "".
        /// </summary>
        public static string ErrorMessagesForKey(string key)
        {
            KeyValLang keyValLang = null;
            App.Instance.ErrorMessages.TryGetValue("Key", key, out keyValLang);
            string result = null;

            if (keyValLang != null)
            {
                LangValuePair langValuePair = null;
                var errLang = keyValLang.ValueLang;
                errLang?.TryGetValue("Lang", AppSettings.Instance.CurrentLanguageCode, out langValuePair);
                // The null-coalescing chain gives the language match priority; a missing language
                // list still falls back to the plain Value.
                result = langValuePair?.Value ?? (string) keyValLang.Value;
            }

            return result ?? "";
        }

        /// <summary>
        /// Builds the standard text-entry block for a field and returns its container; the inner
        /// entry is also handed back through the out parameter. The entry id comes from
        /// GetSubViewIds with type "entry", and max length defaults to 50 when the field sets none.
        /// </summary>
        public static View CreateCustomEntry(out CustomEntryEx entry, DynamicForm element, string caption, CustomErrorLayout errorLayout, List<ControlContainer> controls, Keyboard type = null, bool isPassword = false, string pageId = null, bool isShowIconEye = false, bool isShowIconClose = false, bool isShowIconInfo = false)
        {
            CustomEntryEx entryInput = null;
            var idSubView = GetSubViewIds(element, "entry", 1);
            var container = UserEntryCell.BuildEntryLayoutv2(out entryInput, out var secBoundView, out var captionLabel,
                idSubView, caption, element.ShowCaption, pageId, type, isPassword, element.extraCommand, isShowIconEye: isShowIconEye, isShowIconClose: isShowIconClose, isShowIconInfo: isShowIconInfo, maxLength: element.MaxLength ?? 50);
            entry = entryInput;

            // The sub-view names "entry1" and "secBoundView" are the keys ValidateText and
            // ValidatePassword read back later, so renaming them here breaks validation.
            controls.Add(new ControlContainer(element, container, new Dictionary<string, View>()
            {
                {"entry1", entryInput},{"secBoundView", secBoundView},{"label", captionLabel}
            }));
            return container;
        }

        /// <summary>
        /// Wraps CreateCustomEntry and adds editing rules: read-only fields get a disabled entry.
        /// The entry is registered with the error layout so any change marks the profile as
        /// changed.
        /// </summary>
        static View CreateEntryContainer(out CustomEntryEx entry, DynamicForm element, string caption, CustomErrorLayout errorLayout, List<ControlContainer> controls, bool isPassword = false, Keyboard type = null, string pageId = null, bool isShowIconEye = false, bool isShowIconClose = false, bool isShowIconInfo = false)
        {
            entry = null;
            var tempCon = CreateCustomEntry(out entry, element, caption, errorLayout, controls, type, isPassword, pageId, isShowIconEye, isShowIconClose, isShowIconInfo);
            // entry is set by the call above and is not null-checked here.
            entry.IsEnabled = !element.ReadOnly;

            // The callback passed here sets App.Instance.Profile_HasChange, the flag every builder
            // in this class raises on user edits.
            errorLayout.RegisterCheckErrorEntry(entry, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            return tempCon;
        }

        /// <summary>
        /// Renders a paragraph with one tappable, bold and underlined phrase and appends it to
        /// layout. A tap opens the feedback page pre-filled with the comment, subject and category
        /// texts; when isDelAccount is set and an action is given, that action runs instead.
        /// </summary>
        static void AddParagraph(string _contentText, string _underlineText, string _cmtText, string _subjectText, string _categoryText, bool isDelAccount, Action delAccAction, CustomStackLayout layout)
        {
            var cmtLabel = new CustomLabel
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 14,
            };

            FormattedString formattedString = new FormattedString();


            // Wraps the link phrase in caret markers with a leading [l] tag: content "Contact us
            // here" and link "here" becomes "Contact us ^[l]here^". Replace changes every
            // occurrence, so a phrase that appears twice becomes two links.
            if (!string.IsNullOrEmpty(_underlineText) && _contentText != null && _contentText.Contains(_underlineText))
            {
                _contentText = _contentText.Replace(_underlineText, "^[l]" + _underlineText + "^");
            }

            bool isCanClick = false;
            // Splitting on '^' gives alternating plain and tagged runs; the example above yields
            // "Contact us ", "[l]here" and "", one span each. A null content produces a single
            // empty span.
            foreach (var str in (_contentText ?? "").Split('^'))
            {
                var tex = str;
                var underline = false;
                var bold = false;
                // A run carrying the [l] tag is drawn bold and underlined, and the tag text is
                // removed before display.
                if (!string.IsNullOrEmpty(tex) && tex.Contains("[l]"))
                {
                    // The whole label becomes tappable only if at least one tagged run exists;
                    // without one the tap handler does nothing.
                    isCanClick = true;
                    underline = true;
                    bold = true;
                    tex = tex.Replace("[l]", "");
                }

                var span = new Span()
                {
                    FontSize = cmtLabel.FontSize,
                    TextColor = Color.Black,
                    Text = tex,
                    TextDecorations = underline ? TextDecorations.Underline : TextDecorations.None,
                    FontAttributes = bold || underline ? FontAttributes.Bold : FontAttributes.None
                };
                formattedString.Spans.Add(span);
            }
            cmtLabel.FormattedText = formattedString;
            // The recognizer sits on the whole label, not on the span, so a tap anywhere on the
            // paragraph triggers it.
            TapGestureRecognizer Tgr = new TapGestureRecognizer();
            Tgr.Command = new Command((object obj) =>
            {
                if (isCanClick)
                {
                    if (isDelAccount && delAccAction != null)
                    {
                        delAccAction.Invoke();
                        return;
                    }
                    // The feedback page is filled in before it is pushed so its fields show the
                    // default comment, subject and category from the config labels.
                    var destinationPage = new FeedBackPage();
                    destinationPage.CommentText = _cmtText;
                    destinationPage.SubjectText = _subjectText;
                    destinationPage.CategoryText = _categoryText;
                    destinationPage.IsOpenPageFromProfile = true;
                    destinationPage.ShowNewStyle();
                    App.Instance.MainContentPage.ShowPagePush(destinationPage, new Models.MenuItem("menu_feedback"));
                }
            });
            cmtLabel.GestureRecognizers.Add(Tgr);

            layout.Children.Add(cmtLabel);
        }

        /// <summary>
        /// Feedback-form variant of BuildUIElements: it walks the fields in order and returns the
        /// views to add, or null when the list is null or empty. It accepts the same parameter list
        /// as BuildUIElements but uses only the error layout, control list and page id.
        /// </summary>
        public static List<View> BuildUIElements_FeedBack(IList<DynamicForm> elements, CustomErrorLayout errorLayout, List<ControlContainer> controls, string pageId, EventHandler HandleFBButtonClicked = null, EventHandler HandleSubmitFBButtonClicked = null, EventHandler HandleSubmitButtonClicked = null, EventHandler HandleSignInWithAppleButtonClicked = null, Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData = null, Action<string, string> linkTapAction = null, bool isSignUpView = true, bool isFeedbackForm = false, bool showAdCheckBox = true, bool isShowDeleteAccPopup = false, Action deleteAccAction = null, Action<string> countrySelectedAction = null)
        {
            if (elements == null || elements.Count == 0)
                return null;
            var views = new List<View>();
            foreach (var element in elements)
            {
                // Feedback forms render every field; other callers skip fields whose IsEnabled is
                // false.
                if (isFeedbackForm || element.IsEnabled)
                {
                    // The field's DisplayType value is cast into the separate FeedBackDisplayType
                    // enum, so the same number can mean a different control here than in
                    // BuildUIElements.
                    var displayType = (FeedBackDisplayType)element.DisplayType;
                    // A field named "comments" is always drawn as a multi-line text area, whatever
                    // its declared type.
                    if ("comments".Equals(element.Field))
                    {
                        displayType = FeedBackDisplayType.TextArea;
                    }
                    View tempView = null;
                    var caption = element.Caption;
                    // The "-*" suffix is the required-field marker; BuildPicker later splits
                    // captions on '-' and draws the "*" part in red.
                    if (element.Required)
                        caption += "-" + "*";

                    // Some cases add their views directly to views; others only set tempView,
                    // which is appended after the switch. View order therefore follows field
                    // order, but a builder may add several views for one field.
                    switch (displayType)
                    {
                        case FeedBackDisplayType.Text:
                            tempView = CreateEntryContainer(out var entryContact1, element, caption, errorLayout, controls, false, null, pageId);
                            break;
                        case FeedBackDisplayType.Mobile:
                            BuildMobileViewGroup(element, errorLayout, out tempView, caption, views, controls,
                                element.Field, pageId);
                            break;
                        case FeedBackDisplayType.Date:
                            CreateDatePickerBoxView(views, element, controls, errorLayout, element.Field, pageId);
                            break;
                        case FeedBackDisplayType.MultiSelect:
                            CreateMultiSelectrBoxView(views, controls, element, null, pageId);
                            break;
                        case FeedBackDisplayType.StoreList:
                            BuildStoresView(element, errorLayout, caption, controls, views, pageId);
                            break;
                        case FeedBackDisplayType.Select:
                            BuildSelectView(element, errorLayout, caption, controls, views, pageId);
                            break;
                        case FeedBackDisplayType.TextArea:
                            CustomEditor entryDes = null;
                            // The editor is stored under "editor1" so later code can find it by
                            // name.
                            tempView = UserEntryCell.BuildEditor(out entryDes, element, errorLayout);
                            controls.Add(new ControlContainer(element, tempView, new Dictionary<string, View>()
                            {
                                {"editor1", entryDes}
                            }));
                            break;
                        case FeedBackDisplayType.Label:
                            // Label fields are plain section headers with 1.5 character spacing
                            // and get no ControlContainer, so validation never visits them.
                            var labelCategory = new CustomLabel("HeaderLabel", pageId)
                            {
                                Text = caption,
                                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5)
                            };
                            views.Add(labelCategory);
                            break;
                    }
                    if (tempView != null)
                        views.Add(tempView);
                }
            }
            return views;
        }


        /// <summary>
        /// Main form builder for sign-up and profile pages: maps each enabled field to a control by
        /// its DisplayType and returns the views in field order, or null for a null or empty list.
        /// The click handlers, sign-up content and flags are passed through only to the builders
        /// that use them.
        /// </summary>
        public static List<View> BuildUIElements(IList<DynamicForm> elements, CustomErrorLayout errorLayout, List<ControlContainer> controls, string pageId, EventHandler HandleFBButtonClicked = null, EventHandler HandleSubmitFBButtonClicked = null, EventHandler HandleSubmitButtonClicked = null, EventHandler HandleSignInWithAppleButtonClicked = null, Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData = null, Action<string, string> linkTapAction = null, bool isSignUpView = true, bool isFeedbackForm = false, bool showAdCheckBox = true, bool isShowDeleteAccPopup = false, Action deleteAccAction = null, Action<string> countrySelectedAction = null)
        {
            if (elements == null || elements.Count == 0) return null;
            var views = new List<View>();
            foreach (var element in elements)
            {
                if (isFeedbackForm || element.IsEnabled)
                {
                    // Same "comments" override and required marker as the feedback builder, but
                    // the DisplayType is used directly without conversion.
                    var displayType = element.DisplayType;
                    if ("comments".Equals(element.Field))
                    {
                        displayType = DisplayType.TextArea;
                    }
                    View tempView = null;
                    var caption = element.Caption;
                    if (element.Required)
                        caption += "-" + "*";

                    switch (displayType)
                    {
                        case DisplayType.Label:
                            var labelCategory = new CustomLabel("HeaderLabel", pageId)
                            {
                                Text = caption,
                                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5)
                            };
                            views.Add(labelCategory);
                            break;
                        // A note is built like a header label but with the "NoteLabel" style id.
                        case DisplayType.Note:
                            var labelNote = new CustomLabel("NoteLabel", pageId)
                            {
                                Text = caption,
                                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.5)
                            };
                            views.Add(labelNote);
                            break;
                        // The five labels are created only to read their configured texts by
                        // control id; they are not added to the page. Only the paragraph layout
                        // built from their texts is shown.
                        case DisplayType.ContactUsLink:
                            var lblContent = new CustomLabel("ContactUsLink_Content", pageId);
                            var lblUnderLineContent = new CustomLabel("ContactUsLink_LinkText", pageId);
                            var lblCmt = new CustomLabel("ContactUsLink_PassDefaultComment", pageId);
                            var lblTil = new CustomLabel("ContactUsLink_PassDefaultSubject", pageId);
                            var lblCat = new CustomLabel("ContactUsLink_PassDefaultCategory", pageId);
                            var layoutAdLb = new CustomStackLayout("ContactUsLink", pageId);
                            // isShowDeleteAccPopup and deleteAccAction are forwarded so the same
                            // link paragraph can run an account-deletion action instead of opening
                            // feedback.
                            AddParagraph(lblContent.Text, lblUnderLineContent.Text, lblCmt.Text, lblTil.Text, lblCat.Text, isShowDeleteAccPopup, deleteAccAction, layoutAdLb);
                            views.Add(layoutAdLb);
                            break;
                        case DisplayType.Text:
                            tempView = CreateEntryContainer(out var entryContact1, element, caption, errorLayout, controls, pageId: pageId);
                            break;
                        case DisplayType.Email:
                            tempView = CreateEntryContainer(out var entryEmail, element, caption, errorLayout, controls, pageId: pageId);
                            // Email uses the normal entry builder and only switches the keyboard;
                            // format checking happens later in ValidateData through ValidateText.
                            entryEmail.Keyboard = Keyboard.Email;
                            break;
                        case DisplayType.Password:
                            // The positional arguments turn on password mode and both the eye and
                            // close icons for the password entry.
                            tempView = CreateEntryContainer(out var entryPass, element, caption, errorLayout, controls, true, null, pageId, true, true);
                            entryPass.IsPassword = true;

                            // Focusing the password entry clears any visible error so the user can
                            // retype without a stale message.
                            entryPass.Focused += (sender, e) =>
                            {
                                errorLayout.HideError(false);
                            };
                            break;
                        case DisplayType.Mobile:
                            // The mobile group adds its code picker to views itself and returns
                            // the combined view in tempView, which is appended after the switch.
                            BuildMobileViewGroup(element, errorLayout, out tempView, caption, views, controls, element.Field, pageId);
                            break;
                        case DisplayType.Date:
                            CreateDatePickerBoxView(views, element, controls, errorLayout, element.Field, pageId);
                            break;
                        case DisplayType.MultiSelect:
                            CreateMultiSelectrBoxView(views, controls, element, null, pageId);
                            break;
                        case DisplayType.TextArea:
                            CustomEditor entryDes = null;
                            tempView = UserEntryCell.BuildEditor(out entryDes, element, errorLayout);
                            controls.Add(new ControlContainer(element, tempView, new Dictionary<string, View>()
                        {
                            {"editor1", entryDes}
                        }));
                            break;
                        case DisplayType.Select:
                            BuildSelectView(element, errorLayout, caption, controls, views, pageId);
                            break;
                        case DisplayType.BODMonthYear:
                            // The birthday group adds its month and year pickers to views, and the
                            // combined view is appended afterwards through tempView.
                            BuildBirthDayViewGroup(element, errorLayout, out tempView, caption, views, controls, element.Field, pageId);
                            break;
                        case DisplayType.FacebookSignUpView:
                            BuildFacebookHeader(element, out tempView, controls, HandleFBButtonClicked, pageId);
                            break;
                        case DisplayType.SignUpButton:
                            CreateSignUpButton(element, HandleSubmitButtonClicked, HandleSubmitFBButtonClicked, pageId, controls, views);
                            break;
                        case DisplayType.SignInWithAppleButton:
                            CreateSignInWithAppleButton(element, HandleSignInWithAppleButtonClicked, pageId, controls, views);
                            break;
                        case DisplayType.SubmitButton:
                            CreateSubmitButton(element, HandleSubmitButtonClicked, pageId, controls, views);
                            break;
                        case DisplayType.Country:
                            CreateCountryBox(views, element, errorLayout, controls, element.Field, pageId, countrySelectedAction);
                            break;
                        case DisplayType.Gender:
                            CreateGenderView(views, controls, element, errorLayout, pageId);
                            break;
                        case DisplayType.ContactPreferences:
                            CreateContactPreferences(views, element, "ContactPreferencesBox", pageId);
                            break;
                        case DisplayType.MarketAdGroup:
                            // showAdCheckBox and isSignUpView let the same marketing block render
                            // on the sign-up page or elsewhere.
                            CreateMarketBoxAdGroup(signUpFormData, views, element, controls, pageId, linkTapAction, showAdCheckBox, isSignUpView);
                            break;
                        case DisplayType.CheckBox:
                            CreateCheckBoxView(signUpFormData, views, element, controls, errorLayout, pageId, linkTapAction);
                            break;
                    }

                    if (tempView != null)
                        views.Add(tempView);
                }
            }

            return views;
        }

        /// <summary>
        /// Builder for the email-login and sign-up step screens. It supports a smaller set of
        /// display types and can report focus and unfocus of the text inputs, so the caller can
        /// react to them. Unlike BuildUIElements it always skips disabled fields.
        /// </summary>
        public static List<View> BuildUILoginWithEmail(IList<DynamicForm> elements, CustomErrorLayout errorLayout, List<ControlContainer> controls, string pageId, Action inputFocused = null, Action inputUnFocused = null, Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData = null, Action<string, string> linkTapAction = null)
        {
            if (elements == null || elements.Count == 0) return null;
            var views = new List<View>();
            foreach (var element in elements)
            {
                if (element.IsEnabled)
                {
                    var displayType = element.DisplayType;
                    if ("comments".Equals(element.Field))
                    {
                        displayType = DisplayType.TextArea;
                    }
                    View tempView = null;
                    var caption = element.Caption;
                    if (element.Required)
                        caption += "-" + "*";

                    switch (displayType)
                    {
                        case DisplayType.Email:
                            tempView = CreateEntryContainer(out var entryEmail, element, caption, errorLayout, controls, pageId: pageId);
                            entryEmail.Keyboard = Keyboard.Email;
                            // The handlers are attached only when callbacks are given; a null
                            // callback adds no handler.
                            if (inputFocused != null) entryEmail.Focused += (s, e) => { inputFocused(); };
                            if (inputUnFocused != null) entryEmail.Unfocused += (s, e) => { inputUnFocused(); };
                            break;
                        case DisplayType.Password:
                            tempView = CreateEntryContainer(out var entryPass, element, caption, errorLayout, controls, true, null, pageId, true, true);
                            entryPass.IsPassword = true;
                            // For passwords the handlers are always attached and use
                            // null-conditional calls, so both styles end up with the same
                            // behaviour.
                            entryPass.Focused += (s, e) =>
                            {
                                inputFocused?.Invoke();
                            };
                            entryPass.Unfocused += (s, e) =>
                            {
                                inputUnFocused?.Invoke();
                            };
                            break;
                        case DisplayType.Mobile:
                            // This overload forwards the focus callbacks and uses the country from
                            // App.Instance.SignupBody as the default dial-code key, so the picker
                            // can start on the country chosen earlier in sign-up.
                            BuildMobileViewGroup(inputFocused, inputUnFocused, element, errorLayout, out tempView, caption, views, controls, element.Field, pageId, App.Instance.SignupBody?.Country);
                            break;
                        case DisplayType.Country:
                            CreateCountryBox(views, element, errorLayout, controls, element.Field, pageId);
                            break;
                        case DisplayType.Text:
                            tempView = CreateEntryContainer(out var entryName, element, caption, errorLayout, controls, pageId: pageId);
                            break;
                        case DisplayType.Gender:
                            CreateGenderView(views, controls, element, errorLayout, pageId);
                            break;
                        case DisplayType.Select:
                            BuildSelectView(element, errorLayout, caption, controls, views, pageId);
                            break;
                        case DisplayType.MarketAdGroup:
                            CreateMarketBoxAdGroup(signUpFormData, views, element, controls, pageId, linkTapAction);
                            break;
                        case DisplayType.CheckBox:
                            CreateCheckBoxView(signUpFormData, views, element, controls, errorLayout, pageId, linkTapAction);
                            break;
                        case DisplayType.SignUpAgreeCheckBox:
                            // SignUpAgreeCheckBox uses the second checkbox style, built from the
                            // contact-consent text rather than the first user consent.
                            CreateCheckBoxView_v2(signUpFormData, views, element, controls, errorLayout, pageId, linkTapAction);
                            break;
                    }
                    if (tempView != null)
                        views.Add(tempView);
                }
            }
            return views;
        }

        /// <summary>
        /// Adds a contact-preferences view; the form definition is accepted but not used, and no
        /// ControlContainer is recorded, so ValidateData never visits this view.
        /// </summary>
        private static void CreateContactPreferences(List<View> views, DynamicForm dynamicForm, string id = null, string pageId = null)
        {
            views.Add(new CustomControl.ContactPreferencesBoxView(id, pageId));
        }

        /// <summary>
        /// Builds a gender chooser from the configured "Genders" label text, in the form "Name
        /// -Code" items separated by commas. A built-in two-item list is used when no text is
        /// configured.
        /// </summary>
        private static void CreateGenderView(List<View> views, List<ControlContainer> controls, DynamicForm dynamicForm, CustomErrorLayout errorLayout, string pageId = null)
        {
            var genderLabel = new CustomLabel("Genders", pageId).Text;
            // With the default text, the comma split gives "Female -F" and " Male -M".
            var values = (genderLabel ?? "Female -F, Male -M").Split(',');
            var genderList = new List<Wallet.Views.CustomControl.Gender>();

            foreach (var value in values)
            {
                // Splitting "Female -F" on '-' gives "Female " and "F"; the first part becomes the
                // display name and the last becomes the code. Items without a dash are dropped,
                // and any spaces around the parts are kept.
                var vals = value.Split('-');
                if (vals.Length > 1)
                {
                    var gender = new Wallet.Views.CustomControl.Gender(vals.First(), vals.Last());
                    genderList.Add(gender);
                }
            }

            // The label id comes from the field's "label1" sub-view mapping, falling back to the
            // field name.
            var genderBox1 = new CustomControl.GenderChooserView(genderList, dynamicForm.Field, pageId, GetSubViewIds(dynamicForm, "label", 1));
            // Choosing a gender clears that field's error and marks the profile as changed.
            genderBox1.CheckboxCheckedHandler += obj =>
            {
                errorLayout.HideErrorWithChange(genderBox1);
                App.Instance.Profile_HasChange = true;
            };
            views.Add(genderBox1);
            controls.Add(new ControlContainer(dynamicForm, genderBox1));
        }

        /// <summary>
        /// Field-based multi-select builder: four and a half rows are visible, and "-*" is appended
        /// to the title for required fields. It records a ControlContainer so ValidateMultiSelect
        /// can check it.
        /// </summary>
        private static void CreateMultiSelectrBoxView(List<View> views, List<ControlContainer> controls, DynamicForm dynamicForm, string id = null, string pageId = null)
        {
            var multiSelectView = new CustomControl.MultiSelectBoxView(id, pageId, 4.5)
            {
                Caption = dynamicForm.Title + (dynamicForm.Required ? "-*" : "")
            };
            multiSelectView.Margin = new Thickness(0, 0, 0, 10);
            controls.Add(new ControlContainer(dynamicForm, multiSelectView));
            views.Add(multiSelectView);
        }

        /// <summary>
        /// Standalone multi-select builder for callers outside the dynamic form; it records no
        /// ControlContainer, and three rows are visible by default.
        /// </summary>
        public static CustomControl.MultiSelectBoxView CreateMultiSelectrBoxView(String caption, string id = null, string pageId = null, double rowsToBeVisible = 3)
        {
            return new CustomControl.MultiSelectBoxView(id, pageId, rowsToBeVisible)
            {
                Caption = caption
            };
        }

        /// <summary>
        /// Builds the picker data for country and dial-code pickers, keyed by display text. Without
        /// a lookup list name the field's Value is parsed as comma-separated "Key:Part.Part"
        /// entries. With one, each lookup item maps its Display to a two-item list of "" and its
        /// Value.
        /// </summary>
        static Dictionary<string, IList<string>> CountryData(DynamicForm dynamicForm)
        {
            Dictionary<string, IList<string>> dataSource = new Dictionary<string, IList<string>>();
            if (string.IsNullOrEmpty(dynamicForm?.ListLookupName))
            {
                // Value "A:1.2,B:3" yields the keys "A" and "B" with the lists ["1","2"] and
                // ["3"]. A null Value returns null instead of an empty dictionary.
                var codes = (dynamicForm?.Value)?.Split(',');
                if (codes == null || codes.Length == 0)
                    return null;
                foreach (var s in codes)
                {
                    // An entry without ':' has the same first and last part, so "A" gives key "A"
                    // and the list ["A"].
                    var temp = s.Split(':');
                    string first = temp.First();
                    var items = temp.Last()?.Split('.')?.ToList();
                    if (items != null && first != null)
                    {
                        // Dictionary.Add throws on a repeated key, so each key may appear only
                        // once in Value; the same holds for Display texts in the lookup branch.
                        dataSource.Add(temp.First(), items);
                    }
                }
            }
            else
            {
                var lookupItems = dynamicForm?.ListLookupData;
                if (lookupItems != null)
                {
                    foreach (var item in lookupItems)
                    {
                        // A null Display is stored as "", so two such items would collide on the
                        // same key.
                        dataSource.Add(item.Display ?? "", new List<string> { "", item.Value ?? "" });
                    }
                }
            }
            return dataSource;
        }

        /// <summary>
        /// Creates a country picker box from CountryData and records it for ValidateCountry; the
        /// optional action is handed to the box along with the field's caption settings.
        /// </summary>
        static void CreateCountryBox(List<View> views, DynamicForm dynamicForm, CustomErrorLayout errorLayout, List<ControlContainer> controls, string id = null, string pageId = null, Action<string> action = null)
        {
            var ds = CountryData(dynamicForm);
            var box = new CustomControl.CountryBoxView(id, pageId, errorLayout, ds, dynamicForm.ShowCaption
            , dynamicForm.Title, dynamicForm.Required, action);
            controls.Add(new ControlContainer(dynamicForm, box));
            views.Add(box);
        }

        /// <summary>
        /// Builds a date picker box whose label id is the control id plus "Label"; "-*" is added to
        /// the title for required fields. It records the box so ValidateDate can check it.
        /// </summary>
        static void CreateDatePickerBoxView(List<View> views, DynamicForm dynamicForm, List<ControlContainer> controls, CustomErrorLayout errorLayout, string id = null, string pageId = null, string styleId = null, Action actDateSelect = null, Action<DateTime> actDateSelected = null)
        {
            CustomControl.DatePickerBoxView dateView = null;
            string cationText = dynamicForm.Required ? $"{dynamicForm.Title}-*" : dynamicForm.Title;
            dateView = new CustomControl.DatePickerBoxView(id + "Label", id, pageId, dynamicForm.ShowCaption, cationText)
            {
                ActDateSelect = actDateSelect,
                ActDateSelected = obj =>
                {
                    // The caller's callback runs first, then the error is cleared and the profile
                    // is marked as changed.
                    actDateSelected?.Invoke(obj);
                    errorLayout.HideErrorWithChange(dateView);
                    App.Instance.Profile_HasChange = true;
                }
            };
            controls.Add(new ControlContainer(dynamicForm, dateView));
            views.Add(dateView);
        }

        /// <summary>
        /// Creates the FacebookSignUpView header with fixed sub-control ids and records its top
        /// label, no-account label and button image under "label1", "label2" and "image1".
        /// </summary>
        static void BuildFacebookHeader(DynamicForm element, out View container, List<ControlContainer> controls, EventHandler HandleFBButtonClicked = null, string pageId = null)
        {
            var wrapper = new FacebookSignUpView(HandleFBButtonClicked, element.Field,
                pageId, SignupFbLabelId: "SignupFbLabel", DontHaveFBLabelId: "DontHaveFbLabel", SignupFbImgId: "Signup_With_Fb");
            container = wrapper;
            controls.Add(new ControlContainer(element, container, new Dictionary<string, View>
                {
                    {"label1", wrapper.TopLabel},{"label2", wrapper.NoFBLabel},{"image1", wrapper.ButtonImage}
                }));
        }

        /// <summary>
        /// Builds the visible face of a picker: a tappable value label, an optional caption row
        /// with a red required star, a bottom line and a side arrow image. The picker itself is not
        /// placed inside; tapping the label or arrow focuses it. The returned container exposes
        /// ShowLineError and HideLineError, which swap a red border and message in and out.
        /// </summary>
        public static View BuildPicker(CustomControl.CustomCountryPicker sourcePicker, out CustomLabel valueLabel, string controlId = null, string pageId = null, string sideButtonImageName = null, Command sideButtonCommand = null, string caption = null, bool showCaption = false)
        {
            valueLabel = new CustomLabel(controlId + "_label", pageId)
            {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // When a caption row is shown, the label starts empty rather than copying the picker's
            // text.
            if (!string.IsNullOrEmpty(sourcePicker.Text) && !showCaption)
            {
                valueLabel.Text = sourcePicker.Text;
            }
            var tapValue = new TapGestureRecognizer();
            tapValue.Tapped += (s, e) =>
            {
                // An empty picker is not opened; focusing is posted to the main thread because the
                // tap may arrive during layout.
                if (sourcePicker.Items.Count <= 0) return;
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            valueLabel.GestureRecognizers.Add(tapValue);

            var container = new CustomStackLayout(controlId, pageId) { VerticalOptions = LayoutOptions.Center };
            var viewTemp = new CustomAbsoluteLayout { VerticalOptions = LayoutOptions.Center };

            var isProduct = false;
            var packageName = Hardware.GetPackageName();
            // Two specific package names switch on the "product" look: black value text, a
            // 13-point caption and a fully opaque underline.
            if (packageName.Equals("com.velridex.zendevan.uat") || packageName.Equals("com.velridex.zendevan")) isProduct = true;
            if (isProduct)
            {
                valueLabel.TextColor = Color.Black;
            }

            var captionLabel = new CustomLabel(controlId + "_caption", pageId)
            {
                Opacity = 0.8,
                FontSize = isProduct ? 13 : 11,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };
            var capsContainer = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            // A caption "Title-*" splits into "Title" and "*": the star becomes its own red label
            // and the other part goes into captionLabel. If several non-star parts exist, each
            // overwrites the text, so the last one is shown.
            if (!string.IsNullOrEmpty(caption))
            {
                foreach (var text in caption.Split('-'))
                {
                    if (text.Equals("*"))
                    {
                        var regLabel = new CustomLabel(controlId + "_caption", pageId)
                        {
                            VerticalTextAlignment = TextAlignment.Start,
                            VerticalOptions = LayoutOptions.Fill,
                            Opacity = 0.8,
                            FontSize = 11,
                            TextColor = Color.Red,
                            Text = "*",
                        };
                        capsContainer.Children.Add(regLabel);
                    }
                    else
                    {
                        captionLabel.Text = text;
                        capsContainer.Children.Add(captionLabel);
                    }
                }
            }


            if (showCaption)
            {
                container.Children.Add(capsContainer);
            }
            else
            {
                // Without a caption the container is fixed at 40 units, the same as the row height
                // below.
                container.HeightRequest = 40;
            }

            // Classic style indents the value by 5 units and draws a bordered white box; the other
            // style uses the bottom line alone.
            int paddingLeft = App.Instance.appConfig.ClassicalStyle ? 5 : 0;
            var layout = new CustomStackLayout
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(paddingLeft, 0),
                BackgroundColor = Color.White
            };
            container.Children.Add(viewTemp);
            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                layout.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                layout.BackgroundColor = Color.FromHex("#FFFBF5");
            }

            if (App.Instance.appConfig.ClassicalStyle)
            {
                layout.Effects.Add(new BorderColorEffect() { Color = Color.FromHex("#dbdbdb"), BorderWidth = 1 });
                // In classic style the bordered layout spans the full width (width 1 is
                // proportional) at height 40 and holds the label.
                viewTemp.Children.Add(layout, new Rectangle(0, 0, 1, 40), AbsoluteLayoutFlags.WidthProportional);
                layout.Children.Add(valueLabel);
            }
            else
            {
                // Otherwise the label sits directly in the absolute layout at 90% of the width,
                // offset by paddingLeft, which is 0 in this style.
                viewTemp.Children.Add(valueLabel, new Rectangle(paddingLeft, 0, 0.9, 40), AbsoluteLayoutFlags.WidthProportional);
            }

            var lineBox = new BoxView() { Color = captionLabel.TextColor, HeightRequest = 1, Opacity = isProduct ? 1 : 0.3 };
            // YProportional with y 1 pins the 1-unit line to the bottom edge, and proportional
            // width 1 makes it span the full width.
            viewTemp.Children.Add(lineBox, new Rectangle(0, 1, 1, 1), AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

            var downArrow = new CustomImage(null, null)
            {
                Source = ThemeHelper.ImageResourceForImageName(sideButtonImageName)
            };
            downArrow.GestureRecognizers.Add(tapValue);
            // XProportional x 0.97 places the 28-unit arrow near the right edge; its tap
            // recognizer is the same one the label uses, so both open the picker.
            viewTemp.Children.Add(downArrow, new Rectangle(0.97, 0, 28, 40), AbsoluteLayoutFlags.XProportional);
            if (App.Instance.appConfig.ClassicalStyle)
                lineBox.IsVisible = false;
            // The error label starts hidden; ShowLineError replaces its text before it becomes
            // visible.
            CustomLabel lbError = new CustomLabel()
            {
                HorizontalTextAlignment = TextAlignment.Start,
                Text = "Invalid email / password ( DEMO )",
                IsVisible = false,
                TextColor = Color.FromRgb(233, 95, 80),
                FontSize = 11,
                FontFamily = WalletExtension.DeviceFontFamilyValue("FuturaPTBookOblique")
            };
            container.Children.Add(lbError);
            // Effects are cleared before the red border is added so repeated errors do not stack
            // borders.
            container.ShowLineError += (msg) =>
            {
                lbError.Text = msg;
                lbError.IsVisible = true;

                viewTemp.Effects.Clear();
                var borderColor = Color.FromRgb(233, 95, 80);
                var borderColorEffect = new BorderColorEffect { Color = borderColor, BorderWidth = 1 };
                viewTemp.Effects.Add(borderColorEffect);
            };
            container.HideLineError += () =>
            {
                lbError.IsVisible = false;
                viewTemp.Effects.Clear();

                // Hiding an error restores the grey border in classic style; in the other style
                // the row is left without a border.
                if (App.Instance.appConfig.ClassicalStyle)
                {
                    var borderColor = Color.FromHex("#dbdbdb");
                    var borderColor1 = new BorderColorEffect { Color = borderColor, BorderWidth = 1 };
                    viewTemp.Effects.Add(borderColor1);
                }
            };

            return container;
        }

        /// <summary>
        /// Builds a store picker plus a hidden row of email and WhatsApp opt-in checkboxes that
        /// appears only for stores that allow it. Options come from the lookup list when present,
        /// otherwise from DataSource; an empty or missing DataSource adds nothing.
        /// </summary>
        public static void BuildStoresView(DynamicForm element, CustomErrorLayout errorLayout, string caption, List<ControlContainer> controls, List<View> views, string pageId)
        {
            var ds = new Dictionary<string, IList<string>>();
            var dynamicForms = element.ListLookupData;
            if (dynamicForms != null)
            {
                foreach (var item in dynamicForms)
                {
                    ds.Add(item.Display ?? "", new List<string> { "", item.Value ?? "" });
                }
            }
            else
            {
                var data = element.DataSource;
                try
                {
                    if (data == null || (data != null && data.Count == 0))
                        return;
                    foreach (var item in data)
                    {
                        // Plain DataSource entries map each string to a one-item list of itself; a
                        // duplicate string throws, and the catch below then returns without
                        // building anything.
                        ds.Add(item, new List<string> { item });
                    }
                }
                catch (Exception e)
                {
                    return;
                }
            }
            var layoutCk = new CustomStackLayout(null)
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                IsVisible = false,
                Spacing = 20,
            };

            var cbIdEmail = new CustomLabel("StoreEmailOptLabel", pageId);
            // The strings "e" and "wa" are the codes passed to UpdateOtpIn when a box is checked,
            // and "e" is also what the cached OptedIn value is compared with below.
            var cbEmail = new MyCheckBox(cbIdEmail.Text, LayoutOptions.Start, "e") { };
            var cb = cbEmail.GetCheckBoxControl();

            var cbIdWhatApp = new CustomLabel("StoreWhatsAppOptLabel", pageId);
            var cbWhatApp = new MyCheckBox(cbIdWhatApp.Text, LayoutOptions.Start, "wa") { };
            var cb1 = cbWhatApp.GetCheckBoxControl();

            // The two boxes act as a radio pair. Checking email resets the opt-in, unchecks
            // WhatsApp and then records "e". Any handler run caused by unchecking the other box
            // only resets, so the UpdateOtpIn call afterwards still leaves email's code in place.
            cb.CheckedChanged += (s, e) =>
            {
                element.ResetOtpIn();
                if (cb.Checked)
                {
                    cb1.Checked = false;
                    element.UpdateOtpIn(cb.Code);
                }
            };

            cb1.CheckedChanged += (s, e) =>
            {
                element.ResetOtpIn();
                if (cb1.Checked)
                {
                    cb.Checked = false;
                    element.UpdateOtpIn(cb1.Code);
                }
            };

            // A negative top margin pulls the checkbox row up under the picker: 20 units on
            // Android, 15 with 10 bottom margin on other platforms.
            if (Device.RuntimePlatform == "Android")
            {
                layoutCk.Margin = new Thickness(0, -20, 0, 0);
            }
            else
            {
                layoutCk.Margin = new Thickness(0, -15, 0, 10);
            }
            CustomLabel label = null;
            var picker = new CustomControl.CustomCountryPicker(caption, ds, isRequired: element.Required, isSelectPicker: true);

            View ctrl = BuildPicker(picker, out label, element.Field, pageId, sideButtonCommand: element.extraCommand,
                sideButtonImageName: "arrow_dropdown_blue.png", caption: caption, showCaption: element.ShowCaption);

            // On every selection the label shows the chosen item, the error clears and the profile
            // is marked as changed. The field is then told which store index was picked before the
            // checkbox row is shown or hidden.
            picker.SelectedIndexChanged += (sender, e) =>
            {
                if (!element.Required)
                {
                    label.Text = (string)picker.SelectedItem;
                }
                else
                {
                    label.Text = (string)picker.SelectedItem;
                }
                App.Instance.Profile_HasChange = true;
                errorLayout.HideErrorWithChange(label);

                element.SelectedStoreInfo(picker.SelectedIndex);

                // With no cached store info the opt-in choice is reset, so switching stores starts
                // from a clean choice.
                if (App.Instance.StoreInfoDynamicForm == null)
                {
                    element.ResetOtpIn();
                }

                if (element.IsVisible_EmailWhatsApp())
                {
                    layoutCk.IsVisible = true;

                    var cache = App.Instance.StoreInfoDynamicForm;

                    // A cached OptedIn value is applied once and then cleared; "e" checks email,
                    // any other non-empty value checks WhatsApp, and with no cache both boxes are
                    // cleared.
                    if (cache != null && !string.IsNullOrEmpty(cache.OptedIn))
                    {
                        if (cache.OptedIn == "e")
                        {
                            cb.Checked = true;
                            cb1.Checked = false;
                        }
                        else
                        {
                            cb.Checked = false;
                            cb1.Checked = true;
                        }
                        App.Instance.StoreInfoDynamicForm = null;
                    }
                    else
                    {
                        cb.Checked = false;
                        cb1.Checked = false;
                    }
                }
                else
                {
                    layoutCk.IsVisible = false;
                }

                // The field's own callback, if set, runs last and gets the new index and picker
                // text.
                if (element.PickerIndexChanged != null)
                {
                    element.PickerIndexChanged(picker.SelectedIndex, picker.Text);
                }
            };
            picker.ControlId = element.Field;

            // On the sign-up page, a language-preference picker preselects the lookup item whose
            // Value equals the current language code.
            if ("SignupPage".Equals(pageId) && element.APIFieldName.Equals("LanguagePreference"))
            {
                var langPref = AppSettings.Instance.CurrentLanguageCode;
                var stateDisplay = element.ListLookupData?.FirstOrDefault(i => i.Value == langPref).Display;
                if (stateDisplay != null)
                {
                    picker.SelectedItem = stateDisplay;
                    label.Text = stateDisplay;
                }
            }

            // "picker1" and "label1" are the keys ValidatePicker reads; the picker, its face and
            // the checkbox row are added to views in that order.
            controls.Add(new ControlContainer(element, ctrl, new Dictionary<string, View>()
            {
                {"picker1", picker}, { "label1", label }
            }));
            views.Add(picker);
            views.Add(ctrl);
            views.Add(layoutCk);
            layoutCk.Children.Add(cbEmail);
            layoutCk.Children.Add(cbWhatApp);

            // This runs after any preselection above, so an optional picker always starts with no
            // selection and an empty label.
            if (!element.Required)
            {
                picker.SelectedIndex = -1;
                label.Text = "";
            }
        }

        /// <summary>
        /// Same picker construction as BuildStoresView without the opt-in checkboxes: selection
        /// updates the label, clears the error, marks the profile as changed and calls the field's
        /// PickerIndexChanged callback.
        /// </summary>
        public static void BuildSelectView(DynamicForm element, CustomErrorLayout errorLayout, string caption, List<ControlContainer> controls, List<View> views, string pageId)
        {
            var ds = new Dictionary<string, IList<string>>();

            var dynamicForms = element.ListLookupData;
            if (dynamicForms != null)
            {
                foreach (var item in dynamicForms)
                {
                    ds.Add(item.Display ?? "", new List<string> { "", item.Value ?? "" });
                }
            }
            else
            {
                var data = element.DataSource;
                try
                {
                    if (data == null || (data != null && data.Count == 0))
                        return;
                    foreach (var item in data)
                    {
                        ds.Add(item, new List<string> { item });
                    }
                }
                catch (Exception e)
                {
                    return;
                }
            }

            CustomLabel label = null;
            var picker = new CustomControl.CustomCountryPicker(caption, ds, isRequired: element.Required, isSelectPicker: true);
            View ctrl = BuildPicker(picker, out label, element.Field, pageId, sideButtonImageName: "arrow_dropdown_blue.png", sideButtonCommand: element.extraCommand, caption: caption, showCaption: element.ShowCaption);

            picker.SelectedIndexChanged += (sender, e) =>
            {
                if (!element.Required)
                {
                    label.Text = (string)picker.SelectedItem;
                }
                else
                {
                    label.Text = (string)picker.SelectedItem;
                }
                App.Instance.Profile_HasChange = true;
                errorLayout.HideErrorWithChange(label);

                if (element.PickerIndexChanged != null)
                {
                    element.PickerIndexChanged(picker.SelectedIndex, picker.Text);
                }

            };
            picker.ControlId = element.Field;

            if ("SignupPage".Equals(pageId) && element.APIFieldName.Equals("LanguagePreference"))
            {
                var langPref = AppSettings.Instance.CurrentLanguageCode;
                var stateDisplay = element.ListLookupData?.FirstOrDefault(i => i.Value == langPref).Display;
                if (stateDisplay != null)
                {
                    picker.SelectedItem = stateDisplay;
                    label.Text = stateDisplay;
                }
            }

            controls.Add(new ControlContainer(element, ctrl, new Dictionary<string, View>()
            {
                {"picker1", picker}, { "label1", label }
            }));
            views.Add(picker);
            views.Add(ctrl);

            // As with stores, optional pickers are reset to no selection at the end, after any
            // language preselection.
            if (!element.Required)
            {
                picker.SelectedIndex = -1;
                label.Text = "";
            }

        }

        /// <summary>
        /// Standalone picker builder that returns the view and picker together and records no
        /// ControlContainer. It returns null when the field has no lookup items.
        /// </summary>
        public static Tuple<View, CustomControl.CustomCountryPicker> BuildSelectView(DynamicForm element, CustomErrorLayout errorLayout, string caption)
        {
            var dynamicForms = element.ListLookupData;
            if (dynamicForms == null || (dynamicForms != null && dynamicForms.Count == 0))
                return null;

            var ds = new Dictionary<string, IList<string>>();
            foreach (var item in dynamicForms)
            {
                ds.Add(item.Display ?? "", new List<string> { "", item.Value ?? "" });
            }

            CustomLabel lblCountry = null;
            CustomControl.CustomCountryPicker countryPicker = new CustomControl.CustomCountryPicker(caption, ds);

            View container = UserEntryCell.BuildCountryEntry(countryPicker, out lblCountry);
            countryPicker.SelectedIndexChanged += (sender, e) =>
            {
                lblCountry.Text = (string)countryPicker.Text;
                // Index 0 is treated as the unselected prompt and shown in a lighter colour; any
                // other index uses the darker text colour.
                lblCountry.TextColor = countryPicker.SelectedIndex == 0 ? Color.FromHex("7d7d7d") : Color.FromHex("383838");
                errorLayout.HideErrorWithChange(container);
            };
            countryPicker.ControlId = element.Field;

            return new Tuple<View, CustomControl.CustomCountryPicker>(container, countryPicker);
        }

        /// <summary>
        /// Builds the month-and-year birthday group. The year list covers the current year and the
        /// 99 before it, newest first: for current year Y the keys run from Y down to Y-99. A comma
        /// in Title separates the month caption from the year caption.
        /// </summary>
        static void BuildBirthDayViewGroup(DynamicForm element, CustomErrorLayout errorLayout, out View container, string caption, List<View> views, List<ControlContainer> controls, string id = null, string pageId = null)
        {
            var ds = new Dictionary<string, IList<string>>();

            var currentYear = DateTime.Now.Year;
            for (int i = currentYear; i > currentYear - 100; i--)
            {
                ds.Add(i.ToString() ?? "", new List<string> { "", i.ToString() ?? "" });
            }
            // A Title without a comma gives the same caption to both pickers, since First and Last
            // are the same item.
            var labels = element?.Title?.Split(',');
            var captionMonth = labels?.First();
            var captionYear = labels?.Last();
            captionMonth = element.Required ? $"{captionMonth}-*" : captionMonth;
            captionYear = element.Required ? $"{captionYear}-*" : captionYear;
            var mobileView = new BirthdayView(id, captionMonth, captionYear, errorLayout, ds, element.ShowCaption, pageId);
            container = mobileView;
            // The empty sub-view map means validation finds the pickers through the BirthdayView
            // itself, not by name.
            controls.Add(new ControlContainer(element, container, new Dictionary<string, View>()));
            views.Add(mobileView.MonthPicker);
            views.Add(mobileView.YearPicker);
        }

        /// <summary>
        /// Builds the dial-code plus number group from CountryData, with captions split from Title
        /// as in the birthday group. It registers the number entry so edits mark the profile as
        /// changed; only the code picker goes into views here, and the caller appends the group
        /// view.
        /// </summary>
        static void BuildMobileViewGroup(DynamicForm element, CustomErrorLayout errorLayout, out View container, string caption, List<View> views, List<ControlContainer> controls, string id = null, string pageId = null)
        {
            var ds = CountryData(element);
            var labels = element?.Title?.Split(',');
            var captionPlace = labels?.First();
            var captionNumber = labels?.Last();
            captionPlace = element.Required ? $"{captionPlace}-*" : captionPlace;
            captionNumber = element.Required ? $"{captionNumber}-*" : captionNumber;
            var mobileView = new MobilePickerView(id, captionPlace, captionNumber, errorLayout, ds, element.ShowCaption, pageId);
            container = mobileView;
            controls.Add(new ControlContainer(element, container, new Dictionary<string, View>()));
            errorLayout.RegisterCheckErrorEntry(mobileView.MobileEntry, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            views.Add(mobileView.CodePicker);
        }

        /// <summary>
        /// Same as the overload above but also accepts focus callbacks and a default key that
        /// selects the starting dial code.
        /// </summary>
        static void BuildMobileViewGroup(Action focused, Action unfocused, DynamicForm element, CustomErrorLayout errorLayout, out View container, string caption, List<View> views, List<ControlContainer> controls, string id = null, string pageId = null, string defaultKey = "")
        {
            var ds = CountryData(element);
            var labels = element?.Title?.Split(',');
            var captionPlace = labels?.First();
            var captionNumber = labels?.Last();
            captionPlace = element.Required ? $"{captionPlace}-*" : captionPlace;
            captionNumber = element.Required ? $"{captionNumber}-*" : captionNumber;
            var mobileView = new MobilePickerView(id, captionPlace, captionNumber, errorLayout, ds, element.ShowCaption, pageId, defaultKey);
            container = mobileView;
            controls.Add(new ControlContainer(element, container, new Dictionary<string, View>()));

            errorLayout.RegisterCheckErrorEntry(mobileView.MobileEntry, () =>
            {
                App.Instance.Profile_HasChange = true;
            });

            views.Add(mobileView.CodePicker);
            // The callbacks are wired only to the number entry, not to the code picker.
            if (focused != null) mobileView.MobileEntry.Focused += (s, e) => focused();
            if (unfocused != null) mobileView.MobileEntry.Unfocused += (s, e) => unfocused();
        }

        /// <summary>
        /// Creates the marketing consent block; the contact-preferences view id comes from the
        /// "customView1" sub-view entry when one exists.
        /// </summary>
        static void CreateMarketBoxAdGroup(Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData, List<View> views, DynamicForm dynamicForm, List<ControlContainer> controls, string pageId = null, Action<string, string> linkTapAction = null, bool showCheckBoxAd = true, bool isSignUpView = true)
        {
            KeyVal temp = null;
            if (dynamicForm.SubviewIds != null)
                dynamicForm.SubviewIds.TryGetValue("customView1", out temp);
            var marketAdBox = new MarketAdBoxView(signUpFormData, dynamicForm.Field, showCheckBoxAd, linkTapAction, pageId, contactPrefsId: temp?.Value?.ToString(), isSignUpView);
            controls.Add(new ControlContainer(dynamicForm, marketAdBox));
            views.Add(marketAdBox);
        }

        /// <summary>
        /// Creates the terms checkbox from the first user consent in the sign-up content, or from
        /// built-in text and link when none exists. Toggling the box passes its state to the error
        /// layout so the error can hide once it is checked.
        /// </summary>
        static void CreateCheckBoxView(Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData, List<View> views, DynamicForm dynamicForm, List<ControlContainer> controls, CustomErrorLayout errorLayout, string pageId = null, Action<string, string> linkTapAction = null)
        {
            var termText = signUpFormData?.UserConsents?.Count > 0 ? signUpFormData?.UserConsents[0] : null;
            var content = termText?.Text ?? "Agree to terms & conditions of the programme";
            var linkText = termText?.LinkText ?? "terms & conditions";
            var urlContent = termText?.GetLinkContent;

            var userConSentsView = new CustomCheckBoxView(content, linkText, urlContent, linkTapAction, dynamicForm.Field, pageId);
            userConSentsView.ValidationErrorMessage = Message.PleaseAcceptTnC;
            controls.Add(new ControlContainer(dynamicForm, userConSentsView));
            userConSentsView.CheckBox.CheckedChanged += (sender, e) =>
            {
                errorLayout.HideErrorCheckBox(e.Value);
            };
            views.Add(userConSentsView);
        }
        /// <summary>
        /// Second checkbox style, built from the contact-consent text with the fixed control id
        /// "MarketAdGroup"; its failure message is the marketing-consent message, not the terms
        /// message.
        /// </summary>
        static void CreateCheckBoxView_v2(Wallet.Models.Network.Responses.SignUpContentResponse signUpFormData, List<View> views, DynamicForm dynamicForm, List<ControlContainer> controls, CustomErrorLayout errorLayout, string pageId = null, Action<string, string> linkTapAction = null)
        {
            var userConSentsView = signUpFormData?.ContactConsent;
            var content1 = userConSentsView?.Text ?? "Agree to terms & conditions of the programme";
            var linkText1 = userConSentsView?.LinkText ?? "terms & conditions";
            var urlContent1 = userConSentsView?.LinkContent;

            var contactConsentView = new CustomCheckBoxView_v2(content1, linkText1, urlContent1, linkTapAction, "MarketAdGroup", pageId);
            contactConsentView.ValidationErrorMessage = Message.PleaseAcceptMarketAd;
            controls.Add(new ControlContainer(dynamicForm, contactConsentView));
            contactConsentView.CheckBox.CheckedChanged += (sender, e) =>
            {
                errorLayout.HideErrorCheckBoxV2(e.Value);
            };
            views.Add(contactConsentView);
        }

        /// <summary>
        /// Returns the named inner view of a container, or null when no view was stored under that
        /// name.
        /// </summary>
        public static View ControlById(string subviewId, ControlContainer cc)
        {
            View result = null;
            cc.Subviews.TryGetValue(subviewId, out result);
            return result;
        }

        /// <summary>
        /// Finds a container by id in the list through the list lookup; null when absent.
        /// </summary>
        static ControlContainer ControlContainerById(string controlContainerId, List<ControlContainer> controls)
        {
            ControlContainer controlContainer = null;
            controls.TryGetValue(controlContainerId, out controlContainer);
            return controlContainer;
        }

        /// <summary>
        /// Checks a text entry against the field's RegEx through ValidateHelper.ValidateString and
        /// places any error relative to the entry. A container without "entry1" counts as invalid.
        /// The result of ValidateHelper.ValidateControl is returned.
        /// </summary>
        static bool ValidateText(ControlContainer control, CustomErrorLayout errorLayout, string invalidFormatString = null)
        {
            bool tempReValue = true;
            var entry = ControlById("entry1", control) as Wallet.Views.Custom.CustomEntryEx;
            var secBoundView = ControlById("secBoundView", control);
            // Password rows get 20 units of right padding for the error so it does not overlap the
            // entry's icons.
            double rightPadding = control.FormObject.DisplayType == DisplayType.Password ? 20 : 0;
            if (entry == null)
            {
                return false;
            }

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                var isValid = ValidateHelper.ValidateString(entry.Text, out var message, control.RegEx, invalidFormatString);

                var error = new Error
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = !isValid ? message : ""
                };

                return error;
            }, (msg) =>
            {
                // The error is offset by the Y position of the "secBoundView" sub-view, or 0 when
                // there is none.
                errorLayout.ShowError(entry, msg, control.Container, false, false, secBoundView?.Y ?? 0, rightPadding);
            });
            return tempReValue;
        }

        /// <summary>
        /// Same check as ValidateText, but the error is drawn as a border on the entry itself; any
        /// earlier border error is hidden first, so a now-valid entry is cleared.
        /// </summary>
        static bool ValidateText_V2(ControlContainer control, CustomErrorLayout errorLayout, string invalidFormatString = null)
        {
            bool tempReValue = true;
            var entry = ControlById("entry1", control) as Wallet.Views.Custom.CustomEntryEx;
            var secBoundView = ControlById("secBoundView", control);
            double rightPadding = control.FormObject.DisplayType == DisplayType.Password ? 20 : 0;
            if (entry == null)
            {
                return false;
            }

            entry.HideBorderError();
            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                var isValid = ValidateHelper.ValidateString(entry.Text, out var message, control.RegEx, invalidFormatString);

                var error = new Error
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = !isValid ? message : ""
                };

                return error;
            }, (msg) =>
            {
                entry.ShowBorderError(msg);
            });
            return tempReValue;
        }

        /// <summary>
        /// Validates an entry with the email-specific ValidateHelper check and the field's RegEx,
        /// showing any error next to the entry without the offsets ValidateText uses.
        /// </summary>
        static bool ValidateEmail(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var entryEmail = ControlById("entry1", control) as Wallet.Views.Custom.CustomEntryEx;
            if (entryEmail == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                var isValid = ValidateHelper.ValidateEmail(entryEmail.Text, out var message, control.RegEx);

                var error = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = !isValid ? message : ""
                };

                return error;
            }, (msg) =>
            {
                errorLayout.ShowError(entryEmail, msg, control.Container, false, false);
            });
            return tempReValue;
        }

        /// <summary>
        /// Requires both birthday pickers to have a selection, checking the month before the year.
        /// The tempReValue flag is passed from the first check into the second call to
        /// ValidateControl.
        /// </summary>
        static bool ValidateBirthdayView(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var mobileView = control.Container as BirthdayView;
            CustomControl.CustomMobileCodePicker MonthPicker = mobileView?.MonthPicker;
            CustomLabel MonthLabel = mobileView?.MonthLabel;
            CustomControl.CustomMobileCodePicker YearPicker = mobileView?.YearPicker;
            CustomLabel YearLabel = mobileView?.YearLabel;

            // If the container is not a BirthdayView, both pickers are null and the field fails.
            if (YearPicker == null || MonthPicker == null)
                return false;


            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isMonthNotSelected = MonthPicker.SelectedIndex == -1;
                return new Error()
                {
                    ErrorCode = isMonthNotSelected ? 1 : 0,
                    Message = isMonthNotSelected ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(mobileView.MonthStack, msg, mobileView, true, true, mobileView.controlYPos);
            });

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isYearNotSelected = YearPicker.SelectedIndex == -1;
                return new Error()
                {
                    ErrorCode = isYearNotSelected ? 1 : 0,
                    Message = isYearNotSelected ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(mobileView.YearStack, msg, mobileView, true, false, mobileView.controlYPos);
            });

            return tempReValue;
        }

        /// <summary>
        /// Checks that a dial code is chosen and then validates the number against that code,
        /// placing each error under its own half of the group.
        /// </summary>
        static bool ValidateMobile(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var mobileView = control.Container as MobilePickerView;
            CustomEntryEx mobileEntry = mobileView?.MobileEntry;
            CustomControl.CustomMobileCodePicker codePicker = mobileView?.CodePicker;
            CustomLabel mobileCodeLabel = mobileView?.CodeLabel;
            if (mobileEntry == null || codePicker == null)
                return false;
            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isCodeNotSelected = codePicker.SelectedIndex == -1;
                return new Error
                {
                    ErrorCode = isCodeNotSelected ? 1 : 0,
                    Message = isCodeNotSelected ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(mobileView.MobileCodeStack, msg, mobileView, true, true, mobileView.controlYPos);
            });

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                string validatePn = string.Empty;
                // The selected code's value is passed in so the number rules can depend on the
                // chosen country.
                var isValid = ValidateHelper.ValidatePhoneNumber(mobileEntry.Text, codePicker.Value, out validatePn);

                var error = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = !isValid ? validatePn : ""
                };

                return error;
            }, (msg) =>
            {
                errorLayout.ShowError(mobileView.MobileNumberStack, msg, mobileView, true, false, mobileView.controlYPos);
            });

            return tempReValue;
        }

        /// <summary>
        /// Fails the field when no country is selected (SelectedIndex -1) and shows the error on
        /// the box's inner layout.
        /// </summary>
        static bool ValidateCountry(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var countryBox = control.Container as CustomControl.CountryBoxView;
            CustomControl.CustomCountryPicker picker = countryBox.SourcePicker;
            if (countryBox == null || picker == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isCountryNotSelected = picker.SelectedIndex == -1;
                return new Error
                {
                    ErrorCode = isCountryNotSelected ? 1 : 0,
                    Message = isCountryNotSelected ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(countryBox.ControlLayout, msg, countryBox, false, false);
            });
            return tempReValue;
        }

        /// <summary>
        /// Validates a password row in three steps: the entry's own format, the strength rule for
        /// the new password, then the match with the confirmation. Facebook sign-up skips all of
        /// this because no password is entered.
        /// </summary>
        static bool ValidatePassword(List<ControlContainer> controls, ControlContainer control, CustomErrorLayout errorLayout, bool isFacebookSignUp)
        {
            if (isFacebookSignUp) return true;
            bool tempReValue = true;
            // The field's own RegEx check runs first; a failure stops before the pair checks.
            tempReValue = ValidateText(control, errorLayout);
            if (!tempReValue)
                return false;
            var secBoundView = ControlById("secBoundView", control);
            double defPadding = 20;
            // The pair checks always read the fixed "PasswordEntry" and "PasswordConfirm"
            // containers, whichever password row is being validated, so both must exist or the row
            // fails.
            var passEntry = controls?.EntryById("PasswordEntry", "entry1");
            var rePassEntry = controls?.EntryById("PasswordConfirm", "entry1");
            if (passEntry == null || rePassEntry == null)
                return false;
            var ccNewPass = ControlContainerById("PasswordEntry", controls);


            if (ccNewPass == null)
                return false;
            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                var isValid = ValidateHelper.TryToValidatePassword(passEntry.Text, out var message);

                var error = new Error()
                {
                    ErrorCode = isValid ? 0 : 1,
                    Message = !isValid ? message : ""
                };

                return error;
            }, (msg) =>
            {
                errorLayout.ShowError(passEntry, msg, ccNewPass.Container, false, false, secBoundView?.Y ?? 0, defPadding);
            });

            var ccConfirmNewPass = ControlContainerById("PasswordConfirm", controls);
            var secBoundViewNewPas = ControlById("secBoundView", control);
            if (ccConfirmNewPass == null)
                return false;
            // The confirm check is skipped when the row being validated is the current-password
            // field.
            if (!"CurrentPasswordEntry".Equals(control.Id))
            {
                tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
                {
                    var isValid = ValidateHelper.TryToValidateConfirmPassword(passEntry.Text, rePassEntry.Text, out var message);

                    var error = new Error()
                    {
                        ErrorCode = isValid ? 0 : 1,
                        Message = !isValid ? message : ""
                    };

                    return error;
                }, (msg) =>
                {
                    errorLayout.ShowError(rePassEntry, msg, ccConfirmNewPass.Container, false, false, secBoundViewNewPas?.Y ?? 0, defPadding);
                });
            }


            return tempReValue;
        }

        /// <summary>
        /// Fails the field when no gender value is selected.
        /// </summary>
        static bool ValidateGender(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var genderBox = control.Container as CustomControl.GenderChooserView;

            if (genderBox == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isGenderNotSelect = string.IsNullOrEmpty(genderBox.SelectedValue);
                return new Error
                {
                    ErrorCode = isGenderNotSelect ? 1 : 0,
                    Message = isGenderNotSelect ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(genderBox, msg, null, false, false);
            });

            return tempReValue;
        }

        /// <summary>
        /// Fails the field when every option is unchecked; the error rectangle is placed 40 units
        /// above the box.
        /// </summary>
        static bool ValidateMultiSelect(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var multiSelect = control.Container as Wallet.Views.CustomControl.MultiSelectBoxView;
            if (multiSelect == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isMutilSelectNotSelect = multiSelect.IsUnCheckAll();
                return new Error
                {
                    ErrorCode = isMutilSelectNotSelect ? 1 : 0,
                    Message = isMutilSelectNotSelect ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(new Rectangle(multiSelect.X, -40, multiSelect.Width, multiSelect.Height), msg, multiSelect, true, false);
            });
            return tempReValue;
        }

        /// <summary>
        /// Fails the field when no date has been picked.
        /// </summary>
        static bool ValidateDate(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var dateView = control.Container as Wallet.Views.CustomControl.DatePickerBoxView;
            if (dateView == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                var error = new Error
                {
                    ErrorCode = dateView.IsDateSelected ? 0 : 1,
                    Message = !dateView.IsDateSelected ? Message.FieldRequireError : ""
                };

                return error;
            }, (msg) =>
            {
                errorLayout.ShowError(dateView, msg);
            });
            return tempReValue;
        }

        /// <summary>
        /// Fails the field when the terms box is unchecked, using the message set on the view.
        /// </summary>
        static bool ValidateCheckBox(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool isValidE = true;
            var checkBoxView = control.Container as CustomCheckBoxView;
            var checkBox = checkBoxView.CheckBox;
            if (checkBoxView == null || checkBox == null)
                return false;

            isValidE = ValidateHelper.ValidateControl(isValidE, () =>
            {
                var error = new Error
                {
                    ErrorCode = checkBox.Checked ? 0 : 1,
                    Message = !checkBox.Checked ? checkBoxView.ValidationErrorMessage : ""
                };

                return error;
            }, msg =>
            {
                errorLayout.ShowErrorTermAndConditions_1(checkBoxView, msg);
            });
            return isValidE;
        }

        /// <summary>
        /// Same as ValidateCheckBox for the second checkbox style, with its own error display.
        /// </summary>
        static bool ValidateCheckBox2(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool isValidE = true;
            var checkBoxView = control.Container as CustomCheckBoxView_v2;
            var checkBox = checkBoxView.CheckBox;
            if (checkBoxView == null || checkBox == null)
                return false;

            isValidE = ValidateHelper.ValidateControl(isValidE, () =>
            {
                var error = new Error
                {
                    ErrorCode = checkBox.Checked ? 0 : 1,
                    Message = !checkBox.Checked ? checkBoxView.ValidationErrorMessage : ""
                };

                return error;
            }, msg =>
            {
                errorLayout.ShowErrorTermAndConditions_2(checkBoxView, msg);
            });
            return isValidE;
        }

        /// <summary>
        /// Validates the containers in order and stops at the first failing field, so only one
        /// error is shown at a time. Hidden containers are skipped. Optional fields are skipped,
        /// except that optional password rows are checked once any of the three password entries
        /// has text, and optional mobile rows are always checked.
        /// </summary>
        public static bool ValidateData(List<ControlContainer> controls, CustomErrorLayout errorLayout, bool isFacebookSignUp = false)
        {
            bool isValid = true;
            var error = new Error
            {
                ErrorCode = 0,
                Message = Message.FieldRequireError
            };

            foreach (var control in controls)
            {
                if (!control.Container.IsVisible) continue;
                if (!control.IsRequired)
                {
                    // Leaving the current, new and confirm entries all empty means the user is not
                    // changing the password, so the row passes.
                    if (control.DisplayType == DisplayType.Password)
                    {
                        var currentPassword = controls.EntryById("CurrentPasswordEntry");
                        var password = controls.EntryById("PasswordEntry");
                        var confirmPassword = controls.EntryById("PasswordConfirm");

                        if (string.IsNullOrEmpty(currentPassword?.Text) &&
                            string.IsNullOrEmpty(password?.Text) &&
                            string.IsNullOrEmpty(confirmPassword?.Text))
                        {
                            continue;
                        }

                        isValid = ValidatePassword(controls, control, errorLayout, isFacebookSignUp);
                        if (!isValid)
                            return false;
                        // An optional password row is fully handled here and does not reach the
                        // switch.
                        continue;
                    }
                    else if (control.DisplayType != DisplayType.Mobile)
                    {
                        continue;
                    }
                }
                switch (control.DisplayType)
                {
                    case DisplayType.Email:
                        // Email fields use the generic text check with the invalid-email message
                        // instead of ValidateEmail.
                        isValid = ValidateText(control, errorLayout, invalidFormatString: Message.InvalidEmailFormat);
                        if (!isValid)
                            return false;
                        break;
                    case DisplayType.Text:
                        isValid = ValidateText(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;
                    case DisplayType.BODMonthYear:
                        isValid = ValidateBirthdayView(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.Mobile:
                        isValid = ValidateMobile(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;
                    case DisplayType.Country:
                        isValid = ValidateCountry(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.Password:
                        isValid = ValidatePassword(controls, control, errorLayout, isFacebookSignUp);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.Gender:
                        isValid = ValidateGender(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.Date:
                        isValid = ValidateDate(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.CheckBox:
                        isValid = ValidateCheckBox(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;

                    case DisplayType.MultiSelect:
                        isValid = ValidateMultiSelect(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;
                    // If the marketing consent is not accepted, the app config decides the
                    // fallback: the picker check or the radio check may still pass the field; with
                    // neither enabled the form fails.
                    case DisplayType.MarketAdGroup:
                        isValid = ValidateMarketAdGroup(control, errorLayout);
                        if (!isValid)
                        {
                            if (App.Instance.appConfig.IsSignUpPickerShow)
                            {
                                isValid = ValidateListPickerSignUp(control, errorLayout);
                                if (!isValid)
                                {
                                    return false;
                                }
                            }
                            else if (App.Instance.appConfig.IsSignUpRadioBtnShow)
                            {
                                isValid = ValidateListRadioBtnSignUp(control, errorLayout);
                                if (!isValid)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        break;
                    case DisplayType.Select:
                        isValid = ValidatePicker(control, errorLayout);
                        if (!isValid)
                            return false;
                        break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Sign-up step two check: only email fields are validated, and it does not stop at the
        /// first failure. Each invalid email shows its own border error, and the method returns
        /// true only when the error count is zero.
        /// </summary>
        public static bool ValidateData_SignUpStep2(List<ControlContainer> controls, CustomErrorLayout errorLayout, bool isFacebookSignUp = false)
        {
            var error = new Error
            {
                ErrorCode = 0,
                Message = Message.FieldRequireError
            };

            bool isValid = true;

            var Error_Count = 0;
            foreach (var control in controls)
            {
                if (!control.Container.IsVisible) continue;
                if (!control.IsRequired)
                {
                    if (control.DisplayType == DisplayType.Password)
                    {
                        var currentPassword = controls.EntryById("CurrentPasswordEntry");
                        var password = controls.EntryById("PasswordEntry");
                        var confirmPassword = controls.EntryById("PasswordConfirm");

                        if (string.IsNullOrEmpty(currentPassword?.Text) &&
                            string.IsNullOrEmpty(password?.Text) &&
                            string.IsNullOrEmpty(confirmPassword?.Text))
                        {
                            continue;
                        }

                        // A failing optional password row still ends the check at once, before any
                        // later email fields are looked at.
                        isValid = ValidatePassword(controls, control, errorLayout, isFacebookSignUp);
                        if (!isValid)
                            return false;
                    }
                    else
                    {
                        continue;
                    }
                }
                switch (control.DisplayType)
                {
                    case DisplayType.Email:
                        isValid = ValidateText_V2(control, errorLayout, invalidFormatString: Message.InvalidEmailFormat);
                        if (!isValid)
                            Error_Count = Error_Count + 1;
                        break;
                    default:
                        break;
                }
            }

            if (Error_Count == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Fails a select field with no selection (SelectedIndex -1) and shows the error under its
        /// label, at two thirds of the container's height. "picker1" and "label1" must be present
        /// in Subviews, as the select builders store them.
        /// </summary>
        static bool ValidatePicker(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            Picker tempPicker = control.Subviews["picker1"] as Picker;
            CustomLabel label = control.Subviews["label1"] as CustomLabel;
            int selected = tempPicker.SelectedIndex;

            if (selected == -1)
            {
                tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
                {
                    string validateMsg = Message.FieldRequireError;
                    bool isCodeNotSelected = selected != 0 && selected != -1;
                    var error = new Error
                    {
                        ErrorCode = isCodeNotSelected ? 0 : 1,
                        Message = !isCodeNotSelected ? validateMsg : ""
                    };

                    return error;
                }, (msg) =>
                {
                    errorLayout.ShowError(new Rectangle(label.X, label.Y + 10, label.Width, control.Container.Height / 3 * 2), msg, control.Container, true, false);
                });
            }

            return tempReValue;
        }

        /// <summary>
        /// Checks the marketing consent flag, falling back to a built-in message when the
        /// configured one is empty, and clears the error on success.
        /// </summary>
        static bool ValidateMarketAdGroup(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var marketAdBoxView = control.Container as MarketAdBoxView;
            if (marketAdBoxView == null)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isAgreeAd = marketAdBoxView.AgreeAd;
                return new Error()
                {
                    ErrorCode = isAgreeAd ? 0 : 1,
                    Message = !isAgreeAd ? string.IsNullOrEmpty(Message.PleaseAcceptMarketAd) ? "Please Accept Market Ad option" : Message.PleaseAcceptMarketAd : ""
                };
            }, (msg) =>
            {
                errorLayout.ShowError(marketAdBoxView.layoutAdLb, msg, marketAdBoxView, false, false);
            });

            if (tempReValue)
                errorLayout.HideErrorWithChange(marketAdBoxView.layoutAdLb);
            return tempReValue;
        }

        /// <summary>
        /// Fallback check for marketing consent in picker style. It fails at once when the consent
        /// box itself is unchecked, and otherwise asks the preferences view whether a choice is
        /// missing.
        /// </summary>
        static bool ValidateListPickerSignUp(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var marketAdBoxView = control.Container as MarketAdBoxView;
            if (marketAdBoxView == null || !marketAdBoxView.AgreeMarketCheckBox.Checked)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isFContactPrefsNotSelect = ((Wallet.Views.CustomControl.ContactPreferencesPickerView)marketAdBoxView.ContactPreferencesView).CheckError();
                return new Error
                {
                    ErrorCode = isFContactPrefsNotSelect ? 1 : 0,
                    Message = isFContactPrefsNotSelect ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                var item = (Wallet.Views.CustomControl.ContactPreferencesPickerView)marketAdBoxView.ContactPreferencesView;
                var view = item.listLayout[item.errIdx];
                // The error row is errIdx rows down. On iOS it is moved to the row's middle less
                // 7.5: with 40-unit rows and errIdx 2, other platforms give 80 and iOS gives 80 +
                // 20 - 7.5 = 92.5.
                double errorY = view.Height * item.errIdx;
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    errorY = item.errIdx * view.Height + view.Height / 2 - 7.5;
                }
                errorLayout.ShowError(new Rectangle(marketAdBoxView.ContactPreferencesView.X, errorY, marketAdBoxView.ContactPreferencesView.Width, marketAdBoxView.ContactPreferencesView.Height), msg, marketAdBoxView, true, false);
            });

            if (tempReValue)
                errorLayout.HideErrorWithChange(marketAdBoxView.ContactPreferencesView);
            return tempReValue;
        }

        /// <summary>
        /// Radio-button form of ValidateListPickerSignUp with the same row placement. Its error
        /// area is taller: the consent label's height plus five quarters of the preferences view's
        /// height.
        /// </summary>
        static bool ValidateListRadioBtnSignUp(ControlContainer control, CustomErrorLayout errorLayout)
        {
            bool tempReValue = true;
            var marketAdBoxView = control.Container as MarketAdBoxView;
            if (marketAdBoxView == null || !marketAdBoxView.AgreeMarketCheckBox.Checked)
                return false;

            tempReValue = ValidateHelper.ValidateControl(tempReValue, () =>
            {
                bool isState = ((Wallet.Views.CustomControl.ContactPreferencesRadioBtnView)marketAdBoxView.ContactPreferencesView).CheckError();
                return new Error
                {
                    ErrorCode = isState ? 1 : 0,
                    Message = isState ? Message.FieldRequireError : ""
                };
            }, (msg) =>
            {
                var item = (Wallet.Views.CustomControl.ContactPreferencesRadioBtnView)marketAdBoxView.ContactPreferencesView;
                var view = item.listLayout[item.errIdx];
                double errorY = view.Height * item.errIdx;
                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    errorY = item.errIdx * view.Height + view.Height / 2 - 7.5;
                }
                errorLayout.ShowError(new Rectangle(marketAdBoxView.ContactPreferencesView.X, errorY, marketAdBoxView.ContactPreferencesView.Width, marketAdBoxView.layoutAdLb.Height + marketAdBoxView.ContactPreferencesView.Height / 4 * 5), msg, marketAdBoxView, true, false);
            });

            if (tempReValue)
                errorLayout.HideErrorWithChange(marketAdBoxView.ContactPreferencesView);
            return tempReValue;
        }

        /// <summary>
        /// Creates a full-width bold button titled by the field's Title; the handler is attached
        /// only when one is given.
        /// </summary>
        static void CreateSubmitButton(DynamicForm element, EventHandler HandleSubmitButtonClicked, string pageId, List<ControlContainer> controls, List<View> views)
        {
            var buttonView = new CustomButton(element.Field, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                FontAttributes = FontAttributes.Bold,
                Text = element.Title,
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)
            };

            if (HandleSubmitButtonClicked != null)
                buttonView.Clicked += HandleSubmitButtonClicked;

            controls.Add(new ControlContainer(element, buttonView));
            views.Add(buttonView);
        }

        /// <summary>
        /// Creates the sign-up button pair and records both buttons under "button1" and "button2".
        /// </summary>
        static void CreateSignUpButton(DynamicForm element, EventHandler HandleSubmitButtonClicked, EventHandler HandleSubmitFBButtonClicked, string pageId, List<ControlContainer> controls, List<View> views)
        {
            var buttonView = new SignUpButtonView(pageId, HandleSubmitButtonClicked, HandleSubmitFBButtonClicked, element.Field);

            controls.Add(new ControlContainer(element, buttonView, new Dictionary<string, View>()
            {
                {"button1", buttonView.SignUpButton},{"button2", buttonView.SignUpFbButton}
            }));
            views.Add(buttonView);
        }

        /// <summary>
        /// Creates the Apple sign-in button, captioned from the field, and records it under
        /// "button1".
        /// </summary>
        static void CreateSignInWithAppleButton(DynamicForm element, EventHandler HandleSubmitButtonClicked, string pageId, List<ControlContainer> controls, List<View> views)
        {
            var buttonView = new SignInWithAppleView(element.Caption, pageId, HandleSubmitButtonClicked, element.Field);

            controls.Add(new ControlContainer(element, buttonView, new Dictionary<string, View>()
            {
                {"button1", buttonView.SignInWithAppleBtn}
            }));
            views.Add(buttonView);
        }

        /// <summary>
        /// Centred page-title label whose text comes from the page config for labelId.
        /// </summary>
        public static CustomLabel CreateTopTitleLabel(string pageId, string labelId = "TopTitle")
        {
            return new CustomLabel(labelId, pageId)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Wraps a picker's text in a shadowless frame. Tapping the label focuses the picker on the
        /// main thread; unlike BuildPicker it does this even when the picker has no items. The
        /// label id is the layout id plus "#label", and the label starts with the picker's current
        /// text.
        /// </summary>
        public static View BuildSelectBox(CustomControl.CustomCountryPicker sourcePicker, out CustomLabel lblCountry, string layoutId = null, string pageId = null)
        {
            lblCountry = new CustomLabel(layoutId + "#label", pageId)
            {
                VerticalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = sourcePicker.Text
            };
            var tapValue = new TapGestureRecognizer();
            tapValue.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sourcePicker.Focus();
                });
            };
            lblCountry.GestureRecognizers.Add(tapValue);

            StackLayout _containerStackLayout = new StackLayout();
            _containerStackLayout.Children.Add(lblCountry);

            var container = _containerStackLayout;

            return new CustomFrame(layoutId, pageId)
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HasShadow = false,
                Content = container
            };
        }
    }
}
