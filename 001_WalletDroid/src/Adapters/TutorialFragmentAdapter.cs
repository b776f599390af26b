/*
 * Supplies the tutorial pager with one fragment per layout listed in CONTENT, in array order. The
 * page count is the length of that array.
 */
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Wallet.Droid.Fragments;

namespace Wallet.Droid.Adapters
{
    public class TutorialFragmentAdapter : FragmentPagerAdapter
    {
        private readonly int[] CONTENT = new[]{
            Resource.Layout.TutorialPrompt_1,
            Resource.Layout.TutorialPrompt_2,
            Resource.Layout.TutorialPrompt_3,
            Resource.Layout.TutorialPrompt_4,
        };

        private readonly int mCount;

        public TutorialFragmentAdapter(FragmentManager fm)
            : base(fm)
        {
            mCount = CONTENT.Count();
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // A position outside 0 to 3 makes the array index throw; each call builds a new
            // fragment for its page's layout.
            return new TutorialFragment(CONTENT[position]);
        }

        public override int Count
        {
            get
            {
                return mCount;
            }
        }
     
    }
}
