/*
 * Shows the list of themes from the view model, lets the user pick one, and on save stores the
 * chosen theme code on the app and reloads the app. The content is built in a fixed order: title,
 * then list, then save button. Selection is tracked in two places. The view model's prevIndex and
 * each item's IsSelected flag drive the check state drawn in the list. The page's selectedTheme
 * field holds the code name that the save command compares with the app's current theme.
 */
using Wallet.Helpers;
using Wallet.Scenes.ChangeTheme;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Views
{
    public class ChangeThemePage : HeaderBasePage<IThemeChooseView, ThemeChooseViewModel>, IThemeChooseView
    {
        private ListView listView;
        /// <summary>
        /// Starts as the app's current theme, so pressing save without picking anything leaves the
        /// theme unchanged and skips the reload.
        /// </summary>
        private string selectedTheme = App.Instance.CurrentTheme;

        protected override string pageId { get => "MenuLanguagePage"; }

        public override IThemeChooseView GetMvvmView() => this;

        protected override void BuildContentContainer()
        {
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            // Children are stacked in call order, so the title sits on top, the list fills the
            // middle and the save button ends up last.
            BuildTopTitle();
            BuildListView();
            BuildSaveButton();
        }

        private void BuildSaveButton()
        {
            Command saveButtonCommand = new Command(() => 
            {
                // Reloads when no theme is stored yet or the chosen code differs from the stored
                // one; choosing the theme already in use does nothing.
                if (string.IsNullOrEmpty(App.Instance.CurrentTheme) || !App.Instance.CurrentTheme.Equals(selectedTheme))
                {
                    App.Instance.CurrentTheme = selectedTheme;
                    App.Instance.ReloadApp();
                }
            });

            // The bottom margin adds 30 to the device's bottom safe-area inset so the button
            // clears that inset.
            var saveButton = new CustomButton("SaveButton", pageId)
            {
                Text = "Change Theme",
                Command = saveButtonCommand,
                Margin = new Thickness(20, 20, 20, App.SafeAreaBottom + 30)
            };

            contentContainer.Children.Add(saveButton);
        }

        private void BuildTopTitle()
        {
            var topTitle = LayoutHelper.CreateTopTitleLabel(pageId, "TopTitle");
            topTitle.Text = "CHANGE THEME";
            contentContainer.Children.Add(topTitle);
        }

        private void BuildListView()
        {
            listView = new ListView(cachingStrategy: ListViewCachingStrategy.RetainElement)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = ThemeViewCell.RowHeight,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(typeof(ThemeViewCell)),
                ItemsSource = viewModel.Themes
            };
            listView.ItemSelected += ListView_ItemSelected;
            listView.ItemTapped += ListView_ItemTapped;
            contentContainer.Children.Add(listView);
        }

        /// <summary>
        /// Clearing SelectedItem after a tap lets the same row be chosen again later; this raises
        /// ItemSelected with a null item, which the handler ignores.
        /// </summary>
        private void ListView_ItemTapped(object sender, ItemTappedEventArgs e) => listView.SelectedItem = null;

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is null)
                return;
            var selectedTheme = e.SelectedItem as ThemeChooseModel;
            // Position of the tapped item in the collection. For example, with prevIndex 0 and a
            // tap on the third row, item 0 is cleared, prevIndex becomes 2 and item 2 is marked
            // selected.
            var currentTheme = viewModel.Themes.IndexOf(selectedTheme);

            // A prevIndex of -1 means nothing was selected before, so there is no earlier item to
            // clear.
            if (viewModel.prevIndex != -1 && viewModel.prevIndex != currentTheme)
            {
                viewModel.Themes[viewModel.prevIndex].IsSelected = false;
            }

            viewModel.prevIndex = currentTheme;
            viewModel.Themes[currentTheme].IsSelected = true;
            this.selectedTheme = selectedTheme.CodeName;
            UpdateListView();
        }


        // Hack to update list view
        private void UpdateListView()
        {
            // Assigning null first makes the second assignment a real change, so the list rebuilds
            // its rows and each cell re-reads IsSelected.
            listView.ItemsSource = null;
            listView.ItemsSource = viewModel.Themes;
        }
    }
}
