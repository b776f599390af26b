/*
 * Builds the contact-preferences screen: an instruction label, a tab strip of interest groups that
 * swaps the list's items, switch rows, a consent checkbox and a save button. Behaviour flags and
 * prompt texts come from the page's configured controls, with defaults when a control is absent.
 * With linking on, every switch toggle and checkbox change runs CheckboxLogicAction, which sets
 * the checkbox to whether any switch is on. The view model's isDataValid follows the checkbox and
 * gates the mandatory save path. While the page is shown, the header menu button asks before
 * leaving if switches differ from the saved profile.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using CustomLabel = Wallet.Views.Custom.CustomLabel;
using CustomButton = Wallet.Views.Custom.CustomButton;
using CustomLayout = Wallet.Views.Custom.CustomStackLayout;
using CustomCheckBoxView = Wallet.Views.Custom.CustomCheckBoxView_v2a;
using Wallet.Utils;
using Wallet.Helpers;
using Wallet.Views;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Views.CustomControl;
using Wallet.Models.Network.Responses;
using Wallet.ViewModels;

namespace Wallet.Scenes.MyPreferences
{
    class MyPreferencesPage : HeaderBasePage<IMyPreferencesView, MyPreferencesViewModel>, IMyPreferencesView
    {
        const double vMarginValue = 10;
        const double hPaddingValue = 20;
        protected override string pageId => "MyPreferencesPage";
        ListView myListView;
        /// <summary>
        /// Overwritten from configuration in BuildContentContainer. When true, saving goes through
        /// SaveBtn_Case2Async, which needs isDataValid; when false, saving needs no consent.
        /// </summary>
        protected Boolean SetCheckboxContactConsentMandatory = true;
        protected bool HasLinkedChannelAndCheckboxContactConsent;

        protected bool PromptMessageEnableForUnsavedChange;
        protected string PromptMessageTitle = "";
        protected string PromptMessageBody = "";
        protected bool ShowCheckBoxLabel = false;
        /// <summary>
        /// Stays null until BuildContentContainer creates it; CheckboxLogicAction does nothing
        /// while it is null.
        /// </summary>
        private CustomCheckBoxView checkBoxView = null;
        public override IMyPreferencesView GetMvvmView()
        {
            return this;
        }

        /// <summary>
        /// Looks up the config entry whose PageId equals this page's id and searches its Elements
        /// for an exact, case-sensitive ControlId match. A config entry for this page is expected
        /// to exist.
        /// </summary>
        private bool isExistControl(string controlID)
        {
            var list = App.Instance.appConfig.PageConfigs.Where(item => pageId == item.PageId).FirstOrDefault().Elements;
            foreach (var item in list)
            {
                if (controlID.Equals(item.ControlId)) return true;
            }
            return false;
        }
        /// <summary>
        /// A configured control's value is the IsVisible of a CustomLabel built for that control
        /// id; the label is never added to the layout. An unconfigured control yields the given
        /// default.
        /// </summary>
        private bool getValue(string controlID, bool defautVal)
        {
            if(!isExistControl(controlID)) return defautVal;
            var label = new CustomLabel(controlID, pageId);
            return label.IsVisible;
        }
        /// <summary>
        /// Same lookup as the bool overload, but returns the label's Text.
        /// </summary>
        private string getValue(string controlID, string defautVal)
        {
            if (!isExistControl(controlID)) return defautVal;
            var label = new CustomLabel(controlID, pageId);
            return label.Text;
        }

        protected override void BuildContentContainer()
        {

            // Must run before any list items are requested, since ItemSourceForListType matches
            // against the copies InitData makes.
            viewModel.InitData();
            base.BuildContentContainer();
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            contentContainer.ApplyTheme();
            contentContainer.Padding = new Thickness(0, 0, 0, hPaddingValue);

            // These are read before the first cell is built, because each cell receives the
            // linking flag's value when the template creates it.
            HasLinkedChannelAndCheckboxContactConsent = getValue("HasLinkedChannelAndCheckboxContactConsent", false);
            SetCheckboxContactConsentMandatory = getValue("SetCheckboxContactConsentMandatory", true);
            PromptMessageEnableForUnsavedChange = getValue("PromptMessageEnableForUnsavedChange", false);
            PromptMessageTitle = getValue("PromptMessageTitle", "Do you wish to leave this page?");
            PromptMessageBody = getValue("PromptMessageBody", "Your responses will not be saved if you choose to leave this page.");
            ShowCheckBoxLabel = getValue("ShowCheckBoxLabel", false);
            var instructionLabel = new CustomLabel("InstructionLabel", pageId)
            {
                Margin = new Thickness(hPaddingValue, 0),
            };
            contentContainer.Children.Add(instructionLabel);

            // A tab selection replaces the list's items with the named group's items.
            // ItemSourceForListType finds the group by its text; the id plays no part in the
            // lookup.
            contentContainer.Children.Add(new TopTabView("MyPref_topTapView", pageId, viewModel.GroupNames, (id, text) =>
            {
                myListView.ItemsSource = viewModel.ItemSourceForListType(id, text);

            }));


            // The first group's items are shown initially. The result is null if the group name
            // has no match, which the height expression below allows for.
            var items = viewModel.ItemSourceForListType(0, viewModel.GroupNames.FirstOrDefault());
            // The height fits every initial row. For example, 4 items give 4 × (50 + 20) = 280,
            // and null items give 0.
            myListView = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(vMarginValue, vMarginValue, vMarginValue, vMarginValue),
                HeightRequest = (items?.Count() ?? 0) * (MyPreferenceCell.CellHeight + 20),
                SeparatorVisibility = SeparatorVisibility.None
            };
            myListView.ItemTemplate = new DataTemplate(() =>
            {

                return new MyPreferenceCell(pageId, CheckboxLogicAction,HasLinkedChannelAndCheckboxContactConsent);
            });
            myListView.ItemsSource = items;
            myListView.RowHeight = MyPreferenceCell.CellHeight;
            
            // Clearing the selection right away means tapping a row leaves nothing selected.
            myListView.ItemSelected += (s, e) =>
            {
                ((ListView)s).SelectedItem = null;
            };
            contentContainer.Children.Add(myListView);

            if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
            {
                myListView.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                myListView.BackgroundColor = Color.FromHex("#FFFBF5");
            }




            // If the ShowCheckBox control is hidden, consent is treated as given up front, so the
            // mandatory save path can proceed. The same visibility is passed, inverted, to the
            // checkbox view.
            var chbControl = new CustomLabel("ShowCheckBox", pageId);
            if(chbControl.IsVisible==false)
            {
                viewModel.isDataValid = true;
            }
            // The link target depends on the consent mode: the embedded page URL when the page is
            // embedded, otherwise the link content. Link taps are routed to
            // HandleOpenLinkActionAsync.
            checkBoxView = new CustomCheckBoxView(
              viewModel.ChbIsEmbebdedPage,
            viewModel.ChbText,
            viewModel.ChbLinkText,
            viewModel.ChbIsEmbebdedPage ? viewModel.ChbEmbeddedPageUrl : viewModel.ChbLinkContent,
            async (string fn, string htmlContent) =>
            {
                await viewModel.HandleOpenLinkActionAsync(fn, htmlContent);
            },
            viewModel.ChbFormFieldName,
            pageId, !chbControl.IsVisible,ShowCheckBoxLabel)


            {
                ValidationErrorMessage = Message.PleaseAcceptTnC,
                Margin = new Thickness(hPaddingValue, 0, hPaddingValue, vMarginValue)
            };
            // With linking on, each change re-derives the box from the switches. isDataValid
            // records the box's resulting state.
            checkBoxView.CheckBox.CheckedChanged += (object sender, XLabs.EventArgs <bool> e) =>
            {
                if (HasLinkedChannelAndCheckboxContactConsent)
                {
                    CheckboxLogicAction();
                }
                viewModel.isDataValid = checkBoxView.CheckBox.Checked;
            };
            contentContainer.Children.Add(checkBoxView);

            
            var saveButton = new CustomButton("SaveButton", pageId, null)
            {
                Margin = new Thickness(hPaddingValue, 0, hPaddingValue, 30),
                CharacterSpacing = CommonUtils.Calculate_CharacterSpacing(1.2)};
            // The configured flag picks the save path. Case1 submits unconditionally; Case2
            // submits only when isDataValid is true and otherwise shows a prompt.
            saveButton.Clicked +=async (object s, EventArgs e) =>
            {
                if (!SetCheckboxContactConsentMandatory)
                {
                    await viewModel.SaveBtn_Case1Async();

                }
                else
                {
                    await viewModel.SaveBtn_Case2Async();
                }
            };
            contentContainer.Children.Add(saveButton);
            // Syncs the checkbox once with the loaded switch states, so it starts checked exactly
            // when some interest is already on.
            if (HasLinkedChannelAndCheckboxContactConsent)
            {
                CheckboxLogicAction();
            }


        }

      

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared on leaving and set again in OnAppearing, so
            // App.Instance.GotoMyPreferencePage is true only while this page is showing.
            App.Instance.GotoMyPreferencePage = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            TrackingManager.GetInstance().Access_My_Preferences();
            App.Instance.GotoMyPreferencePage = true;
            // The handler is reassigned on every appearance. It confirms before leaving only when
            // prompting is configured and some switch differs from the cached profile; otherwise
            // it leaves at once.
            headerBarLayout.MenuButtonClickedHandler = (s, e) =>
            {
                if (PromptMessageEnableForUnsavedChange)
                {
                    if (viewModel.HasAnySwitchesChanged())
                    {                      
                        Device.BeginInvokeOnMainThread(async () =>
                        {                          
                            // Only the YES answer leaves; NO keeps the page and its unsaved switch
                            // states.
                            var answer = await Application.Current.MainPage.DisplayAlert(PromptMessageTitle,PromptMessageBody, "YES", "NO");
                            if (answer) 
                            {
                                BackToPreviousPage();
                            }
                            
                        });
                           
                    }
                    else
                    {
                        BackToPreviousPage();
                    }
                }
                else
                {
                    BackToPreviousPage();
                }
            };

           
        }
        /// <summary>
        /// Pops the top page from App.Instance.MainPage's navigation stack rather than this page's
        /// own.
        /// </summary>
        private async void BackToPreviousPage()
        {
            var questionPage = App.Instance.MainPage;
            await questionPage.Navigation.PopAsync();
        }
        private void CheckboxLogicAction()
        {
            // Check the consent checkbox when at least one interest switch is toggled
            if (checkBoxView != null)
            {
                // ValidateSwitch checks every group, not just the visible tab, so a switch on in
                // another tab still keeps the box checked.
                bool isWithToggledSwitch = viewModel.ValidateSwitch();
                checkBoxView.CheckBox.Checked = isWithToggledSwitch;
            }
        }
       
    }
}
