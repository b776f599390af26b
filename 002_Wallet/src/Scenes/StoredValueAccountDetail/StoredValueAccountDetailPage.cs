/*
 * Shows one member stored-value account. The page keeps the account it is given and logs the
 * access with the account name. It hosts a StoredValueAccountView built from the page itself, its
 * pageId and a new MyAccountViewModel, and calls the view's Appearing each time the page appears.
 * The account stays readable through getData.
 */
using Wallet.Helpers;
using Wallet.Models;
using Wallet.Scenes.MyAccount;
using Wallet.Utils;
using Xamarin.Forms;

namespace Wallet.Scenes.StoredValueAccountDetail
{
    public class StoredValueAccountDetailPage : Wallet.Views.HeaderBasePage<Wallet.Scenes.StoredValueAccountDetail.IStoredValueAccountDetailView, Wallet.Scenes.StoredValueAccountDetail.StoredValueAccountDetailViewModel>, IStoredValueAccountDetailView
    {
        StoredValueAccountView view;

        protected MemberStoredValueAccount data;

        public StoredValueAccountDetailPage(MemberStoredValueAccount _data)
        {
            data = _data;
            // data.Name is read at once, so a null account throws here; the parameterless
            // constructor skips tracking and leaves data null.
            TrackingManager.GetInstance().Access_My_StoredValue(data.Name);
        }

        public StoredValueAccountDetailPage()
        {
        }

        public MemberStoredValueAccount getData()
        {
            return data;
        }

        protected override string pageId
        {
            get
            {
                return "StoredValueAccountDetailPage";
            }
        }

        public override Wallet.Scenes.StoredValueAccountDetail.IStoredValueAccountDetailView GetMvvmView()
        {
            return this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // view is created in BuildContentContainer, so this relies on that method having run
            // before the page appears.
            view.Appearing();
        }

        protected override void BuildContentContainer()
        {
            base.BuildContentContainer();
            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = this.pageId;
            ThemeHelper.ApplyTheme(contentContainer);

            // Each build creates a new MyAccountViewModel just for this view.
            view = new StoredValueAccountView(this, this.pageId, new MyAccountViewModel());
            contentContainer.Children.Add(view);
        }
    }
}
