/*
 * Shows a list of help titles, one string per row of the HelpListItem layout. The title view is
 * cached in a ViewHolder stored in each row's Tag, so recycled rows skip the lookup.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Models;

namespace Wallet.Droid.Adapters
{
    public class HelpAdapter : CustomBaseAdapter<string>
    {
        private ViewHolder _holder;

        public HelpAdapter(
            Activity aContext,
            List<string> aItems)
            : base(aContext, aItems)
        {
            ;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Rows without a ViewHolder in their Tag are inflated anew; otherwise the recycled row
            // and its cached view are reused and only the text changes.
            if (view == null || view.Tag == null)
            {
                view = Inflater.Inflate(Resource.Layout.HelpListItem, parent, false);
                _holder = new ViewHolder(view);
                view.Tag = _holder;
            }
            else
            {
                _holder = (ViewHolder)view.Tag;
            }
            string title = this[position];
            _holder.Title.Text = title;
            return view;
        }

        private class ViewHolder : Java.Lang.Object
        {
            public readonly TextView Title;

            public ViewHolder(View root)
            {
                Title = root.FindViewById<TextView>(Resource.Id.helpline_title);
            }
        }
    }
}
