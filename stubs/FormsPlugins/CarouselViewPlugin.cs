// Stand-in for CarouselView.FormsPlugin: a carousel that shows the page at Position, built from ItemsSource through ItemTemplate.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical
    }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class ScrolledEventArgs : EventArgs
    {
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).OnItemsSourceChanged(oldValue as IEnumerable, newValue as IEnumerable));

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CarouselViewControl)bindable).OnPositionChanged((int)newValue));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Orientation, spacing, swipe and indicator settings are only stored and nothing reads
        /// them, so pages never swipe and no indicators draw, unlike the plugin's renderers.
        /// </summary>
        public CarouselViewOrientation Orientation { get; set; }

        public int InterPageSpacing { get; set; }

        public bool IsSwipeEnabled { get; set; }

        public bool ShowIndicators { get; set; }

        public Color IndicatorsTintColor { get; set; }

        public Color CurrentPageIndicatorTintColor { get; set; }

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public event EventHandler<ScrolledEventArgs> Scrolled;

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldObservable)
                oldObservable.CollectionChanged -= OnItemsChanged;
            if (newItems is INotifyCollectionChanged newObservable)
                newObservable.CollectionChanged += OnItemsChanged;
            ShowCurrent();
        }

        bool keepingItem;

        // Like the control, keeps showing the same item when items before it are removed or
        // inserted: its Position moves with it, and no position is selected.
        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var position = Position;
            var count = ((IEnumerable)sender).Cast<object>().Count();
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex < position)
                position -= e.OldItems.Count;
            else if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex <= position && position < count - e.NewItems.Count)
                position += e.NewItems.Count;
            keepingItem = true;
            Position = position;
            keepingItem = false;
            ShowCurrent();
        }

        void OnPositionChanged(int position)
        {
            ShowCurrent();
            if (keepingItem)
                return;
            // Raised once per position change with empty arguments, where the plugin raises it
            // while a page is being scrolled.
            Scrolled?.Invoke(this, new ScrolledEventArgs());
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = position });
        }

        // Shows the page at Position: a View item as it is, other items through ItemTemplate.
        void ShowCurrent()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            if (items == null || Position < 0 || Position >= items.Count)
            {
                Content = null;
                return;
            }
            var item = items[Position];
            if (item is View view)
            {
                Content = view;
                return;
            }
            var page = ItemTemplate?.CreateContent() as View;
            if (page != null)
                page.BindingContext = item;
            Content = page;
        }
    }
}
