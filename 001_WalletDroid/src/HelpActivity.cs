/*
 * Shows the help article titles in a list and, on a tap, opens the matching article body in a
 * WebFragment in the same container. While an article is shown, the list fragment is detached
 * rather than removed, and the back stack entry brings it back.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Wallet.Core;
using Wallet.Droid.Adapters;
using Wallet.Droid.Fragments;
using System.Linq;

namespace Wallet.Droid {
    [Activity(Label = "@string/menu_help",
              Theme = "@style/AppTheme",
              ScreenOrientation = ScreenOrientation.Portrait,
              LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class HelpActivity : BaseActivity {
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            // The list is added only on first creation; on recreation the fragment
            // manager restores the tagged "list" fragment.
            if (bundle == null) {
                var list = new HelpListFragment();
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.help_fragment, list, "list").Commit();
            }
        }

        private class HelpListFragment : Android.Support.V4.App.Fragment {
            HelpAdapter _adapter;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
                // The list is built from the article titles, in their stored order.
                _adapter = new HelpAdapter(Activity, HelpContent.HelpArticles.Title.ToList());
                var listview = new ListView(Activity);

                // 8 scaled pixels of padding top and bottom, and the same gap between rows.
                int margin = (int)(8 * Resources.DisplayMetrics.ScaledDensity);
                listview.SetPadding(0, margin, 0, margin);
                listview.Divider = new ColorDrawable(Resources.GetColor(Android.Resource.Color.Transparent));
                listview.DividerHeight = margin;
                listview.Adapter = _adapter;
                listview.ItemClick += (sender, args) => {
                                          // Titles and bodies are parallel arrays. The list has no
                                          // header, so the tapped position indexes Body directly.
                                          var url = HelpContent.HelpArticles.Body[args.Position];
                                          var fragment = new WebFragment();
                                          var bundle = new Bundle();
                                          bundle.PutString(WebFragment.UrlToLoad, url);
                                          fragment.Arguments = bundle;
                                          var fragmentTransaction = Activity.SupportFragmentManager.BeginTransaction();
                                          // The article is added, the list is detached and the
                                          // step is recorded under "help", all in one transaction,
                                          // so Back undoes all of it and re-attaches the list.
                                          fragmentTransaction.AddToBackStack("help")
                                                             .Add(Resource.Id.help_fragment, fragment, "help")
                                                             .Detach(this)
                                                             .Commit();
                                      };
                return listview;
            }
        }
    }
}
