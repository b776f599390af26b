using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Wallet.Controls
{
	/// <summary>
	/// Lays out one cell per item of ItemsSource in rows of as many ItemWidth columns as fit the
	/// width (at least one). ItemTemplate makes a ViewCell or a View, bound to its item. A tap on a
	/// cell raises ItemSelected with the item.
	/// </summary>
	public class GridView : Grid
	{
		IEnumerable itemsSource;
		int columns;

		public event EventHandler<object> ItemSelected;

		public DataTemplate ItemTemplate { get; set; }

		public double ItemWidth { get; set; }

		public double ItemHeight { get; set; }

		public IEnumerable ItemsSource
		{
			get { return itemsSource; }
			set
			{
				itemsSource = value;
				Build();
			}
		}

		public GridView()
		{
			RowSpacing = 0;
			ColumnSpacing = 0;
		}

		int ColumnCount()
		{
			if (Width <= 0 || ItemWidth <= 0) return Math.Max(1, columns);
			return Math.Max(1, (int)(Width / ItemWidth));
		}

		void Build()
		{
			// Clearing the definitions lays the grid out again; the column count is settled first
			// so that layout does not rebuild it.
			columns = ColumnCount();
			Children.Clear();
			RowDefinitions.Clear();
			ColumnDefinitions.Clear();
			if (itemsSource == null || ItemTemplate == null) return;
			List<object> items = itemsSource.Cast<object>().ToList();

			for (int c = 0; c < columns; c++)
			{
				ColumnDefinitions.Add(new ColumnDefinition { Width = ItemWidth > 0 ? new GridLength(ItemWidth) : GridLength.Star });
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (i % columns == 0)
				{
					RowDefinitions.Add(new RowDefinition { Height = ItemHeight > 0 ? new GridLength(ItemHeight) : GridLength.Auto });
				}
				var item = items[i];
				var content = ItemTemplate.CreateContent();
				var view = (content as ViewCell)?.View ?? content as View;
				if (view == null) continue;
				if (content is BindableObject bindable)
				{
					bindable.BindingContext = item;
				}
				var tap = new TapGestureRecognizer();
				tap.Tapped += (s, e) => ItemSelected?.Invoke(this, item);
				view.GestureRecognizers.Add(tap);
				Children.Add(view, i % columns, i / columns);
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			if (ColumnCount() != columns)
			{
				Build();
			}
		}
	}
}
