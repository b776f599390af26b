/*
 * Base for the list adapters: it wraps a list supplied by the caller and answers the item, count
 * and id queries from it. GetView is left to subclasses, which inflate their rows with the stored
 * inflater.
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
    public abstract class CustomBaseAdapter<T> : BaseAdapter<T>
    {
        /// <summary>
        /// The list is held by reference, so changes the caller makes to it show up in Count and
        /// the indexer.
        /// </summary>
        protected readonly List<T> Items;
        protected readonly LayoutInflater Inflater;

        protected CustomBaseAdapter(
            Activity aContext,
            List<T> aItems)
        {
            if (aItems == null)
            {
                throw new System.NullReferenceException("Items must not be null");
            }
            Items = aItems;
            Inflater = aContext.LayoutInflater;
        }

        /// <summary>
        /// The id is the position, so an item's id changes when items before it are inserted or
        /// removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override T this[int position]
        {
            get
            {
                return Items[position];
            }
        }

        public override int Count
        {
            get
            {
                return Items.Count;
            }
        }
    }
}
