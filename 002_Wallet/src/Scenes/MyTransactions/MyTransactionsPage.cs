/*
 * Shows the transactions screen by reusing MyAccountTransactionsView inside the themed content
 * container, and records a tracking event whenever that container is built. The page acts as its
 * own MVVM view; the transactions view is created in BuildContentContainer and then receives the
 * page's appearance events.
 */
using Wallet.Scenes.MyAccount;
using Wallet.Utils;
using Wallet.Views;
using Wallet.ViewModels;
using Xamarin.Forms;
using Wallet.Helpers;

namespace Wallet.Scenes.MyTransactions
{
    public class MyTransactionsPage : HeaderBasePage<IMyTransactionsView, MyTransactionViewModel>, IMyTransactionsView
    {

        private MyAccountTransactionsView view;

        public MyTransactionsPage()
        {
            
        }

        protected override string pageId
        {
            get
            {
                return "MyTransactionsPage";
            }
        }

        public override IMyTransactionsView GetMvvmView()
        {
            return this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            view.Appearing();
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            // The view gets a new MyAccountViewModel of its own rather than this page's
            // MyTransactionViewModel.
            view = new MyAccountTransactionsView(this, pageId, new MyAccountViewModel());
            contentContainer.Children.Add(view);
            TrackingManager.GetInstance().Access_My_Purchases();
        }
    }

}
