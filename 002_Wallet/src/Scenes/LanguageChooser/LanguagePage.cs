/*
 * Shows a full-screen list of languages under a header with a Done label and lets the user tick
 * one entry; tapping Done saves that entry's code to the app settings and calls
 * App.Instance.ReloadApp. Selection state lives in two places: the IsSelected flag on each
 * LanguageModel in the view model's Languages list, and the prevIndex and selectedLangCode fields
 * on the page. LanguageModel raises no property-change events, so after each pick the page resets
 * the list's ItemsSource to make the cells rebind and redraw their checkmarks.
 */
using System;
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Scenes.LanguageChooser
{
    public class LanguagePage : ContentPage
    {
        StackLayout mainContent;

        /// <summary>
        /// Index in viewModel.Languages of the last row picked; it starts at the int default of 0,
        /// so the first pick clears item 0's IsSelected flag unless item 0 is itself the pick.
        /// </summary>
        int prevIndex;

        /// <summary>
        /// Code of the last picked language; stays null until a row is picked, or if the picked
        /// model has no code name.
        /// </summary>
        string selectedLangCode;

        ListView listView;

        LanguagePageViewModel viewModel;

        Label doneButton;

        protected string pageId { get { return "MenuLanguagePage"; } }

        public LanguagePage()
        {
            // The view model must exist before CreateMainContent runs, since BuildListView binds
            // the list to its Languages collection.
            viewModel = new LanguagePageViewModel();
            Content = CreateMainContent();
        }

        View CreateMainContent()
        {        
            mainContent = new StackLayout()
            {
                Spacing = 0
            };
            // Children stack in call order, so the header sits above the title and the title above
            // the list.
            BuildHeader();
            BuildTopTitle();
            BuildListView();
            return mainContent;
        }

        void BuildTopTitle()
        {
            var lblTopTitle = LayoutHelper.CreateTopTitleLabel(pageId, "TopTitle");
            mainContent.Children.Add(lblTopTitle);
        }

        void BuildHeader()
        {
            var packageName = Wallet.Helpers.Hardware.GetPackageName();
            // Horizontal header row: a 40-wide transparent BoxView on the left, the centered icon
            // container in the middle, then the Done label on the right.
            var header = new CustomStackLayout("Home_Header", "CommonPage")
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = HeaderLayout.FixedHeight,
                Padding = new Thickness(10, 0, 10, 0)
            };

            var imageContainer = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var imageHeader = new Image()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                Aspect = Aspect.AspectFit,
                Source = ThemeHelper.ImageResourceForImageNameWithPackage(packageName, "header_icon.png")
            };

            imageContainer.Children.Add(imageHeader);
            header.Children.Add(new BoxView()
            {
                WidthRequest = 40,
                Color = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            });

            header.Children.Add(imageContainer);

            doneButton = new Label()
            {
                Text = "Done",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                HeightRequest = 45,
                VerticalTextAlignment = TextAlignment.Center
            };
            var tapHome = new Command(() =>
            {
                // A null code, from no pick or from a model built without a code name, falls back
                // to "en-US" before the app is reloaded.
                AppSettings.Instance.CurrentLanguageCode = selectedLangCode ?? "en-US";
                App.Instance.ReloadApp();
            });
            doneButton.GestureRecognizers.Add(new TapGestureRecognizer { Command = tapHome });
            header.Children.Add(doneButton);

            mainContent.Children.Add(header);
        }

        void BuildListView()
        {
            // RetainElement keeps one cell per item, so new cells are made when ItemsSource is
            // replaced, as UpdateListView does.
            listView = new ListView(ListViewCachingStrategy.RetainElement)
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            listView.RowHeight = LanguageViewCell.RowHeight;
            // Row separators are off because each LanguageViewCell draws its own gray line along
            // its bottom edge.
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.ItemTemplate = new DataTemplate(typeof(LanguageViewCell));
            listView.ItemsSource = viewModel.Languages;

            listView.ItemSelected += ListView_ItemSelected;
            listView.ItemTapped += ListView_ItemTapped;
            mainContent.Children.Add(listView);
        }

        void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing the selection lets a second tap on the same row raise ItemSelected again;
            // the null-selection event this causes is ignored by ListView_ItemSelected.
            listView.SelectedItem = null;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }

            var selectedItem = e.SelectedItem as LanguageModel;
            int newIndex = viewModel.Languages.IndexOf(selectedItem);

            // Unflags the previous pick only when it differs, so tapping the current row again
            // keeps its checkmark. Example: picks at 3 then 5 set item 3 false and item 5 true,
            // leaving prevIndex at 5.
            if (prevIndex != -1 && prevIndex != newIndex)
            {
                viewModel.Languages[prevIndex].IsSelected = false;
            }
            prevIndex = newIndex;
            viewModel.Languages[newIndex].IsSelected = true;
            selectedLangCode = selectedItem.CodeName;
            UpdateListView();
        }

        void UpdateListView()
        {
            // Setting null first makes the ListView drop its cells; reassigning the same list then
            // builds new cells whose OnBindingContextChanged reads the updated IsSelected flags,
            // which an assignment of the same reference alone would not trigger.
            listView.ItemsSource = null;
            listView.ItemsSource = viewModel.Languages;
        }
    }
}
