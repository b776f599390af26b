// Stand-in for PanCardView (CardsView, CarouselView, CoverFlowView, IndicatorsControl, ParentScrollView): the current card shows as the first child; no panning or slide-show animation.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PanCardView
{
    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
            coerceValue: (bindable, value) => ((CardsView)bindable).CoerceIndex((int)value),
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnSelectedIndexChanged());

        View currentView;
        IEnumerable itemsSource;
        DataTemplate itemTemplate;
        bool appeared;

        // As on a phone, the first card appears when the page holding the view first shows.
        public CardsView()
        {
            if (Application.Current != null)
                Application.Current.PageAppearing += OnPageAppearing;
        }

        void OnPageAppearing(object sender, Page page)
        {
            for (Element e = Parent; e != null && !appeared; e = e.Parent)
            {
                if (e == page)
                {
                    appeared = true;
                    Application.Current.PageAppearing -= OnPageAppearing;
                    // Commands get null as their parameter, where the library passes the event's
                    // arguments with the index and item.
                    ItemBeforeAppearingCommand?.Execute(null);
                    ItemAppearingCommand?.Execute(null);
                }
            }
        }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                SelectedIndex = CoerceIndex(SelectedIndex);
                ShowCurrent();
            }
        }

        public DataTemplate ItemTemplate
        {
            get { return itemTemplate; }
            set
            {
                itemTemplate = value;
                ShowCurrent();
            }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public bool IsCyclical { get; set; }

        public int SlideShowDuration { get; set; }

        public bool IsPanInteractionEnabled { get; set; } = true;

        public bool IsAutoInteractionRunning { get; set; }

        public bool IsUserInteractionRunning { get; set; }

        public ICommand ItemAppearingCommand { get; set; }

        public ICommand ItemBeforeAppearingCommand { get; set; }

        public ICommand ItemDisappearingCommand { get; set; }

        /// <summary>
        /// Never executed here, as nothing swipes.
        /// </summary>
        public ICommand ItemSwipedCommand { get; set; }

        int Count => itemsSource?.Cast<object>().Count() ?? 0;

        int CoerceIndex(int index)
        {
            int count = Count;
            if (count == 0)
                return index;
            if (IsCyclical)
                return ((index % count) + count) % count;
            return Math.Max(0, Math.Min(index, count - 1));
        }

        void OnSelectedIndexChanged()
        {
            appeared = true;
            ItemDisappearingCommand?.Execute(null);
            ItemBeforeAppearingCommand?.Execute(null);
            ShowCurrent();
            ItemAppearingCommand?.Execute(null);
        }

        // The card at SelectedIndex: a View item as it is, other items through ItemTemplate.
        void ShowCurrent()
        {
            if (currentView != null)
                Children.Remove(currentView);
            currentView = null;
            var items = itemsSource?.Cast<object>().ToList();
            if (items == null || SelectedIndex < 0 || SelectedIndex >= items.Count)
                return;
            var item = items[SelectedIndex];
            var view = item as View;
            if (view == null)
            {
                view = ItemTemplate?.CreateContent() as View;
                if (view == null)
                    return;
                view.BindingContext = item;
            }
            currentView = view;
            SetLayoutBounds(view, new Rectangle(0, 0, 1, 1));
            SetLayoutFlags(view, AbsoluteLayoutFlags.All);
            Children.Insert(0, view);
        }
    }

    public class CarouselView : CardsView
    {
    }

    public class CoverFlowView : CarouselView
    {
        public bool Is2Cards { get; set; }

        public float PositionShiftPercentage { get; set; }

        // On a phone this lays the next card beside the current one; only one card shows here.
        public void AddThirdView()
        {
        }
    }
}

namespace PanCardView.Controls
{
    public class IndicatorsControl : StackLayout
    {
        /// <summary>
        /// isUserInteractionEnabled is ignored and no indicator dots are added, unlike the
        /// library's control, which draws one per item.
        /// </summary>
        public IndicatorsControl(Thickness margin, bool isUserInteractionEnabled, int spacing = 0)
        {
            Margin = margin;
            Spacing = spacing;
            Orientation = StackOrientation.Horizontal;
        }

        public Style SelectedIndicatorStyle { get; set; }

        public Style UnselectedIndicatorStyle { get; set; }
    }

    public class ParentScrollView : ScrollView
    {
    }
}

namespace PanCardView.Controls.Styles
{
    public static class DefaultIndicatorItemStyles
    {
        public static Style DefaultSelectedIndicatorItemStyle { get; } = new Style(typeof(Frame));

        public static Style DefaultUnselectedIndicatorItemStyle { get; } = new Style(typeof(Frame));
    }
}
