/*
 * Shows the language list from LanguagePageViewModel with a save button. Selecting a row moves the
 * selected flag and prevIndex in the view model and records the row's code in selectedLangCode.
 * Pressing save writes that code to AppSettings. When a different language was already set, save
 * also asks whether to reload the app.
 */
using System;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.LanguageChooser
{
    #region Page
    public class MenuLanguagePage : HeaderBasePage<ILanguageChooserView, LanguagePageViewModel>, ILanguageChooserView
    {
        ListView listView;
        /// <summary>
        /// Starts as the saved code, so pressing save without choosing a row writes the same value
        /// back.
        /// </summary>
        string selectedLangCode = AppSettings.Instance.CurrentLanguageCode;

        protected override string pageId
        {
            get
            {
                return "MenuLanguagePage";
            }
        }

        public override ILanguageChooserView GetMvvmView()
        {
            return this;
        }

        protected override void BuildContentContainer()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            BuildTopTitle();
            BuildListView();
            BuildSaveButton();
        }

        void BuildSaveButton()
        {
            // A prompt appears only when a code was already saved and differs from the selection.
            // For example, a saved "en-US" with "th-TH" chosen stores "th-TH" and shows the popup.
            // One popup action only refreshes the menu list, the other reloads the whole app.
            Command todaySelected = new Command(() =>
            {
                if (!string.IsNullOrEmpty(AppSettings.Instance.CurrentLanguageCode) && !AppSettings.Instance.CurrentLanguageCode.Equals(selectedLangCode))
                {
                    AppSettings.Instance.CurrentLanguageCode = selectedLangCode ?? "en-US";
                    ShowPopupMessage(Message.ReloadAppConfirm, () =>
                    {
                        App.Instance.UpdateMenuList();
                    }, () =>
                    {
                        App.Instance.ReloadApp();
                    },
                    Message.ReloadLater, Message.ReloadNow);
                }
                // Runs in every case, so a first-time choice with no saved code is stored without
                // a prompt. A null selection falls back to "en-US".
                AppSettings.Instance.CurrentLanguageCode = selectedLangCode ?? "en-US";
            });
            CustomButton todayButton = new CustomButton("SaveButton", pageId)
            {
                Command = todaySelected,
                Margin = new Thickness(20, 20, 20, App.SafeAreaBottom + 30)
            };

            contentContainer.Children.Add(todayButton);
        }

        void BuildTopTitle()
        {
            contentContainer.Children.Add(LayoutHelper.CreateTopTitleLabel(pageId));
        }

        void BuildListView()
        {
            listView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            listView.RowHeight = LanguageViewCell.RowHeight;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.ItemTemplate = new DataTemplate(typeof(LanguageViewCell));
            listView.ItemsSource = viewModel.Languages;

            listView.ItemSelected += ListView_ItemSelected;
            listView.ItemTapped += ListView_ItemTapped;
            contentContainer.Children.Add(listView);
        }

        #region Action

        /// <summary>
        /// Clearing the selection raises ItemSelected with null, which that handler ignores, so
        /// tapping the same row again counts as a new selection.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            listView.SelectedItem = null;
        }

        /// <summary>
        /// Clears the previous row's flag unless it is the same row, sets the new one, and
        /// remembers its code for the save button.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            LanguageModel item = e.SelectedItem as LanguageModel;
            var index = viewModel.Languages.IndexOf(item);
            if (viewModel.prevIndex != -1 && viewModel.prevIndex != index)
            {
                viewModel.Languages[viewModel.prevIndex].IsSelected = false;
            }
            viewModel.prevIndex = index;

            viewModel.Languages[index].IsSelected = true;
            selectedLangCode = item.CodeName;

            UpdateListView();
        }
        #endregion

        #region UpdateUi
        /// <summary>
        /// Setting ItemsSource to null and then back makes the list rebuild its cells, so the
        /// changed IsSelected flags are redrawn.
        /// </summary>
        private void UpdateListView()
        {
            listView.ItemsSource = null;
            listView.ItemsSource = viewModel.Languages;
        }
        #endregion
    }

    #endregion
}
