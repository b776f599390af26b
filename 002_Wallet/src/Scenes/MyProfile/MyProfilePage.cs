/*
 * Shows the user profile screen. It builds a DynamicProfileView into the base page's content
 * container, styles that container through ThemeHelper, and passes each appearance of the page on
 * to the view, with the page acting as its own MVVM view.
 */
using Xamarin.Forms;
using Wallet.Views;
using Wallet.Views.Customize;
using Wallet.ViewModels;
using Wallet.Utils;
using Wallet.Helpers;


namespace Wallet.Scenes.MyProfile
{
	public class MyProfilePage : HeaderBasePage<IMyProfileView, MyProfileViewModel>, IMyProfileView
	{
		public DynamicProfileView view;

		protected override string pageId { get { return "MyProfilePage"; } }

		public override IMyProfileView GetMvvmView ()
		{
			return this;
		}

		protected override void BuildContentContainer ()
		{
			base.BuildContentContainer ();

            contentContainer.ControlId = "ContentContainer";
            contentContainer.PageId = pageId;
            ThemeHelper.ApplyTheme(contentContainer);

			// The profile view gets this page and the same page id that was set on the container.
			view = new DynamicProfileView (this, pageId);
			contentContainer.Children.Add (view);
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			view.Appearing ();
		}

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }
	}
}
