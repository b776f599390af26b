/*
 * Lists the user's inbox messages in a ListView inside a pull-to-refresh scroll layout, along with
 * a title and a no-records label. Data loads on first appearance, on pull-to-refresh, on a remote
 * notification and when a notification is clicked. Each of these paths calls LoadData(true), which
 * fetches through viewModel and hands the response to viewModel.FinishLoadData. ReloadData
 * rebuilds the ListView from viewModel.MessageItems, while UpdateListView only rebinds the
 * existing one.
 */
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Responses;
using Wallet.Utils;
using Wallet.ViewModels;
using Wallet.Views.ViewCells;
using Wallet.Views.Custom;
using Refractored.XamForms.PullToRefresh;
using XLabs.Forms.Controls;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Plugin.Messaging;

namespace Wallet.Views
{
    public class MessageInboxPage : HeaderBasePage<IMessageInboxView, MessageInboxViewModel>, IMessageInboxView
    {
        protected override string pageId
        {
            get
            {
                return "MessageInboxPage";
            }
        }

        public CustomLabel TitleLabel;
        private ListView lvMessages;
        private CustomLabel noRecordLabel;
        private CustomStackLayout layout;
        private PullToRefreshLayout pullToRefreshLayout;
        /// <summary>
        /// Makes OnAppearing load automatically only once per page instance; later loads come from
        /// refreshes and notifications.
        /// </summary>
        bool isFirstLoad = true;

        public override void BuildUI()
        {
            // Opening the inbox clears the app-wide new-message flag before the base UI is built.
            App.Instance.HasMessage = false;
            base.BuildUI();
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();

			contentContainer.ControlId = "ContentContainer";
			contentContainer.PageId = pageId;
			ThemeHelper.ApplyTheme(contentContainer);

            // Must come before the labels below, since it creates the layout they are added to.
            BuildRefreshLayout();

            TitleLabel = new CustomLabel("TitleLabel", pageId)
            {
				HorizontalOptions = LayoutOptions.Fill,
				HorizontalTextAlignment 	= TextAlignment.Center,
				VerticalTextAlignment = TextAlignment.Center
            };
            layout.Children.Add(TitleLabel);

			// Hidden until ShowEmptyUI runs; ReloadData hides it again before each rebuild.
			noRecordLabel = new CustomLabel("NoRecordLabel", pageId) {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                IsVisible = false
			};

            layout.Children.Add(noRecordLabel);

            TrackingManager.GetInstance().Access_My_Messages();
        }

        private void BuildRefreshLayout()
        {
            layout = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ScrollView scrollView = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            scrollView.Content = layout;

            pullToRefreshLayout = new PullToRefreshLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = scrollView,
                RefreshColor = Color.FromHex("#c7c7c7"),
                IsPullToRefreshEnabled = true,
                BackgroundColor = Color.White
            };
            pullToRefreshLayout.RefreshCommand = new Command(() =>
            {
                LoadData(true);
            });

            contentContainer.Children.Add(pullToRefreshLayout);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (isFirstLoad)
            {
                isFirstLoad = false;
                LoadData(true);
            }
        }

        private void OnTapped(MessageInfo item)
        {
            viewModel.ShowHideMessage(item);
            TrackingManager.GetInstance().Action_ReadMessage(item.Subject);
        }

        /// <summary>
        /// Rebuilds the list from scratch on every call: the previous ListView is removed first so
        /// only one is present, and the new one is appended after the title and empty-state label.
        /// </summary>
        void BuildGridView()
        {
            if (lvMessages != null)
            {
                layout.Children.Remove(lvMessages);
                lvMessages = null;
            }
            // Copied to a local so the DataTemplate lambda captures a plain string for each cell
            // it creates.
            var pageId = this.pageId;
            // A label with this id is created only to read its IsVisible, and that value is passed
            // to every MessageCell.
            bool IsMessageItemActionIsLinkButton = new CustomLabel("MessageItemActionIsLinkButton", pageId).IsVisible;

            lvMessages = new ListView()
            {
                IsPullToRefreshEnabled = true,
                RefreshCommand = new Command(() => LoadData(true)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
				SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(() => new MessageCell(IsMessageItemActionIsLinkButton, pageId, OnTapped))
            };

			lvMessages.BackgroundColor = contentContainer.BackgroundColor;
			// On iOS the list background is transparent; on other platforms it copies the
			// container's colour.
			if (Device.RuntimePlatform == Device.iOS)
			{
				lvMessages.BackgroundColor = Color.Transparent;
			}
            lvMessages.HasUnevenRows = true;

            layout.Children.Add(lvMessages);

            // Taps reach OnTapped both from this handler and from the callback each MessageCell
            // receives.
            lvMessages.ItemTapped += (sender, e) => {
                OnTapped(e.Item as MessageInfo);
            };
        }

        void LoadData(bool forceLoad = false)
        {
            // The unread count is refreshed on every load, before the fetch starts.
            App.Instance.GetNumberUnreadMsgAndUpdateUI();

            LoadData<GetMessagesResponse>("Messages", async () =>
            {
                return await viewModel.LoadData();
            },
            data =>
            {
                // Both spinners are stopped because a refresh can start from the outer
                // PullToRefreshLayout or from the ListView's own pull-to-refresh; lvMessages is
                // null until the first ReloadData.
                pullToRefreshLayout.IsRefreshing = false;
                if (lvMessages != null)
                    lvMessages.IsRefreshing = false;
                ShowLoadingScreen(false);
                viewModel.FinishLoadData(data);
            }, forceLoad);
        }

        #region MvvmView implementation

        public override IMessageInboxView GetMvvmView()
        {
            return this;
        }

        public void ReloadData()
        {
            noRecordLabel.IsVisible = false;
            BuildGridView();
            lvMessages.ItemsSource = viewModel.MessageItems;
            // Null or empty MessageItems shows the empty-state label in place of list content.
            if (viewModel?.MessageItems == null || viewModel?.MessageItems.Count == 0)
            {
                ShowEmptyUI();
            }
        }

        public void ShowEmptyUI()
        {
            noRecordLabel.IsVisible = true;
        }
        #endregion

        protected override void RemoteNotificationHandler(System.Collections.Generic.Dictionary<string, string> userInfo)
        {
            App.Instance.HasMessage = false;
            LoadData(true);
        }

        void IMessageInboxView.UpdateListView()
        {
            // Clearing ItemsSource first makes the reassignment a real change, so the ListView
            // rereads the same collection instance.
            lvMessages.ItemsSource = null;
            lvMessages.ItemsSource = viewModel.MessageItems;
        }

        protected override void NotificationClicked()
        {
            base.NotificationClicked();
            LoadData(true);
        }
    }
}
