/*
 * Shows the member's account screen as one summary view inside the header page's content area and
 * forwards page lifecycle events to that view. On each appearance it reads two one-shot flags on
 * App.Instance, jumps to the notifications or profile section when asked, and then clears the
 * flag. Member data arrives through DisplayUserInfo, which fills the summary view and the header
 * bar. RebuildUI throws the content away and runs the same build and appearance steps again.
 */
using System;
using System.Collections.Generic;
using Wallet.Models;
using Wallet.Scenes.MyAccount;
using Wallet.Views.Custom;
using Wallet.Utils;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using Wallet.ViewModels;

namespace Wallet.Views
{
    public class MyAccountPage : HeaderBasePage<IMyAccountView, MyAccountViewModel>, IMyAccountView
    {
        const double segmentLayoutHeight = 40;

        protected override string pageId => "MyAccountPage";

        public String PageId { get {  return pageId;} }

        MyAccountSummaryView summaryView;
        private List<View> contentViews = new List<View>();

        public MyAccountPage() : base()
        {
            this.BuildSubviews();
        }

        protected override bool ShouldShowMenuButton()
        {
            return true;
        }

        #region MVVM Related

        public override IMyAccountView GetMvvmView()
        {
            return this;
        }

        #endregion

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // summaryView is created in the constructor through BuildSubviews, so it exists for
            // every lifecycle call.
            this.summaryView.Disappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.summaryView.Appearing();

            // Each flag is reset whether or not the jump happened, so one request causes at most
            // one jump.
            if (App.Instance.IsDirectToAccountNotification)
            {
                // A new layout with this control id is created only to read IsVisible, which
                // decides whether the section jump is made.
                var myAccountNotiLayout = new CustomAbsoluteLayout("MyNotificationsLayout", pageId);
                if (myAccountNotiLayout.IsVisible)
                {
                    this.summaryView.gotoMyNotificationLayout();
                }
                App.Instance.IsDirectToAccountNotification = false;
            }

            if (App.Instance.IsDirectToProfile)
            {
                var profilelayout = new CustomAbsoluteLayout("MyProfileLayout", pageId);
                if (profilelayout.IsVisible)
                {
                    this.summaryView.gotoMyProfileLayout();
                }
                App.Instance.IsDirectToProfile = false;
            }
        }

        void BuildSubviews()
        {
            this.summaryView = new MyAccountSummaryView(this, this.pageId, this.viewModel);
            this.contentContainer.Children.Add(summaryView);
            // The summary fills the page height minus the fixed header and tab bar, e.g. 800 - (60
            // + 50) = 690. Each call of BuildSubviews adds another handler, but every handler
            // reads the current summaryView field.
            this.SizeChanged += (object sender, EventArgs e) =>
            {
                double hd = HeaderLayout.FixedHeight + TabBarLayout.FixedHeight;
                double h = this.Height - hd;
                 this.summaryView.HeightRequest = h;
            };

            // The "dalviLix" theme gets a warm off-white background. Every other theme gets white.
            if(!App.Instance.appConfig.ThemeName.Equals("dalviLix")){
                this.contentContainer.BackgroundColor = Color.FromHex("#ffffff");
            }
            else
            {
                this.contentContainer.BackgroundColor = Color.FromHex("#FFFBF5");
            }
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            // The tracking event fires each time the content container is built.
            this.headerBarLayout.ShowPointsGroup(true);
            TrackingManager.GetInstance().Access_MyAccount();
        }
       
        public virtual void DisplayUserInfo(MemberInfoResponse response)
        {
            // The header bar is refreshed after the summary view has updated it from the response.
            this.summaryView?.UpdateData(response,this.headerBarLayout);

            this.headerBarLayout.UpdateUI();
            this.summaryView.UpdateBenefitList(response.BenefitList);
            // Mini cards are shown only when the config section exists, ShowSection is true and
            // the list has items. A null list makes the Count test false.
            if (App.Instance.appConfig.MyAccountSubTabConfig.BenefitMiniCard != null)
            {
                if (App.Instance.appConfig.MyAccountSubTabConfig.BenefitMiniCard.ShowSection)
                {
                    if(response.BenefitMiniCardsList?.Count > 0){
                        this.summaryView.UpdateListMiniCards(response.BenefitMiniCardsList);
                    }
                }
            }

            // This is set after every display call, so only the first display counts as the
            // initial benefit list update.
            this.summaryView.SkippedTheFirstUpdatingOfBenefitList = true;
        }

        public void DisplayBenefitInfo(IList<Scenes.MyBenifits.BenifitModel> benefitItems)
        {
            
        }

        #region IMyAccountView implementation

        void IMyAccountView.ShowAccountSummary()
        {

        }

        void IMyAccountView.RebuildUI()
        {
            // The rebuild is queued on the main thread because it changes the visual tree.
            // OnAppearing is replayed so the new summary view gets Appearing and any pending jump
            // flag is handled.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.contentContainer.Children.Clear();
                this.BuildSubviews();
                this.OnAppearing();
            });
        }

        void IMyAccountView.ShowLogoutPopup()
        {
            // Only the YES choice logs out; the cancel callback does nothing.
            this.ShowPopupMessage_V2("Are you sure you want to sign out?", () =>
            {
                App.Instance.MainContentPage.LogoutAction();
            }, () =>
            {
                
            }, "YES", "CANCEL", "Sign out",true);
        }

        #endregion

        #region IHeaderBasePageView implementation
        void IHeaderBasePageView.UpdateUI_NumberUnreadMsg()
        {
            // When the unread message count is updated, the summary's notification list is
            // reloaded as well.
            base.UpdateUI_NumberUnreadMsg();
            this.summaryView.LoadNotifications();
            return;
        }
        #endregion
    }
}
