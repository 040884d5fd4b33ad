// Stands in for Syncfusion.SfListView.XForms (Syncfusion.ListView.XForms): SfListView with templates, grid layout, groups, selection, tap and swipe.
using System;
using System.Collections;
using System.Collections.Generic;
using Syncfusion.DataSource;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode { None, Single, Multiple }
    public enum SelectionGesture { Tap, DoubleTap, Hold }

    public abstract partial class LayoutBase : BindableObject { }

    public partial class GridLayout : LayoutBase
    {
        public static readonly BindableProperty SpanCountProperty = BindableProperty.Create(nameof(SpanCount), typeof(int), typeof(GridLayout), 1);
        public int SpanCount { get => (int)GetValue(SpanCountProperty); set => SetValue(SpanCountProperty, value); }
    }

    public partial class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object itemData) { ItemData = itemData; }
        public object ItemData { get; }
    }

    public partial class SwipeStartedEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public bool Cancel { get; set; }
    }

    // Items are laid out in a Grid (the Content): one row per group header, SpanCount items per row.
    // Device hooks: NotifyItemTapped(item or GroupResult), SwipeItem(item), ItemOf(element), SwipedItem.
    public partial class SfListView : ContentView
    {
        static BindableProperty Create<T>(string name, T value = default, BindingMode mode = BindingMode.OneWay, bool refresh = false)
            => BindableProperty.Create(name, typeof(T), typeof(SfListView), value, mode, propertyChanged: refresh ? (b, o, n) => ((SfListView)b).Refresh() : null);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfListView), null,
            propertyChanged: (b, o, n) => ((SfListView)b).OnItemsSourceChanged());
        public static readonly BindableProperty ItemTemplateProperty = Create<DataTemplate>(nameof(ItemTemplate), refresh: true);
        public static readonly BindableProperty GroupHeaderTemplateProperty = Create<DataTemplate>(nameof(GroupHeaderTemplate), refresh: true);
        public static readonly BindableProperty RightSwipeTemplateProperty = Create<DataTemplate>(nameof(RightSwipeTemplate));
        public static readonly BindableProperty LayoutManagerProperty = Create<LayoutBase>(nameof(LayoutManager), refresh: true);
        public static readonly BindableProperty ItemSizeProperty = Create(nameof(ItemSize), 48d, refresh: true);
        public static readonly BindableProperty GroupHeaderSizeProperty = Create(nameof(GroupHeaderSize), 40d, refresh: true);
        public static readonly BindableProperty ItemSpacingProperty = Create(nameof(ItemSpacing), default(Thickness), refresh: true);
        /// <summary>
        /// Stored only: no header sticks here, whereas the real control keeps the current group's
        /// header pinned at the top while scrolling.
        /// </summary>
        public static readonly BindableProperty IsStickyGroupHeaderProperty = Create<bool>(nameof(IsStickyGroupHeader));
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = Create<bool>(nameof(AllowGroupExpandCollapse));
        public static readonly BindableProperty SelectionModeProperty = Create(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionGestureProperty = Create(nameof(SelectionGesture), SelectionGesture.Tap);
        /// <summary>
        /// Stored only: neither color is drawn here, whereas the real control highlights the
        /// selected item with SelectionBackgroundColor.
        /// </summary>
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty FocusBorderColorProperty = Create(nameof(FocusBorderColor), Color.Default);
        public static readonly BindableProperty SelectedItemProperty = Create<object>(nameof(SelectedItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty CurrentItemProperty = Create<object>(nameof(CurrentItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty AllowSwipingProperty = Create<bool>(nameof(AllowSwiping));
        public static readonly BindableProperty SwipeThresholdProperty = Create(nameof(SwipeThreshold), 0d);
        public static readonly BindableProperty SwipeOffsetProperty = Create(nameof(SwipeOffset), 100d);

        readonly Grid _panel = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        readonly List<KeyValuePair<object, View>> _views = new List<KeyValuePair<object, View>>();
        DataSource.DataSource _dataSource;
        View _swipeView;

        public SfListView() { Content = _panel; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public DataTemplate RightSwipeTemplate { get => (DataTemplate)GetValue(RightSwipeTemplateProperty); set => SetValue(RightSwipeTemplateProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
        public double GroupHeaderSize { get => (double)GetValue(GroupHeaderSizeProperty); set => SetValue(GroupHeaderSizeProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public bool IsStickyGroupHeader { get => (bool)GetValue(IsStickyGroupHeaderProperty); set => SetValue(IsStickyGroupHeaderProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public SelectionGesture SelectionGesture { get => (SelectionGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public Color FocusBorderColor { get => (Color)GetValue(FocusBorderColorProperty); set => SetValue(FocusBorderColorProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        public bool AllowSwiping { get => (bool)GetValue(AllowSwipingProperty); set => SetValue(AllowSwipingProperty, value); }
        public double SwipeThreshold { get => (double)GetValue(SwipeThresholdProperty); set => SetValue(SwipeThresholdProperty, value); }
        public double SwipeOffset { get => (double)GetValue(SwipeOffsetProperty); set => SetValue(SwipeOffsetProperty, value); }
        public object SwipedItem { get; private set; }

        public DataSource.DataSource DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource != null) _dataSource.Changed -= Refresh;
                _dataSource = value;
                if (_dataSource == null) { Refresh(); return; }
                _dataSource.Changed += Refresh;
                _dataSource.Source = ItemsSource as IEnumerable;
            }
        }

        void OnItemsSourceChanged()
        {
            if (_dataSource == null) DataSource = new DataSource.DataSource();
            else _dataSource.Source = ItemsSource as IEnumerable;
        }

        /// <summary>
        /// Each refresh builds a view for every display item, with no virtualization or view reuse,
        /// unlike the real SfListView, which creates views only for visible rows and recycles them.
        /// </summary>
        void Refresh()
        {
            _swipeView = null;
            SwipedItem = null;
            _views.Clear();
            _panel.Children.Clear();
            _panel.RowDefinitions.Clear();
            _panel.ColumnDefinitions.Clear();
            var span = Math.Max(1, (LayoutManager as GridLayout)?.SpanCount ?? 1);
            var spacing = ItemSpacing;
            _panel.Padding = spacing;
            _panel.RowSpacing = spacing.Top + spacing.Bottom;
            _panel.ColumnSpacing = spacing.Left + spacing.Right;
            for (int i = 0; i < span; i++) _panel.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            int row = -1, col = span;
            foreach (var entry in (IEnumerable<object>)_dataSource?.DisplayItems ?? new object[0])
            {
                var header = entry is GroupResult;
                if (header || col >= span)
                {
                    row++;
                    col = 0;
                    _panel.RowDefinitions.Add(new RowDefinition { Height = header ? GroupHeaderSize : ItemSize });
                }
                var view = CreateView(header ? GroupHeaderTemplate : ItemTemplate, entry);
                Grid.SetRow(view, row);
                Grid.SetColumn(view, col);
                if (header) Grid.SetColumnSpan(view, span);
                col = header ? span : col + 1;
                _views.Add(new KeyValuePair<object, View>(entry, view));
                _panel.Children.Add(view);
            }
        }

        View CreateView(DataTemplate template, object context)
        {
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(context, this);
            var view = template?.CreateContent() as View ?? new Label { Text = ((context as GroupResult)?.Key ?? context)?.ToString() };
            view.BindingContext = context;
            return view;
        }

        View ViewOf(object item) => _views.Find(kv => Equals(kv.Key, item)).Value;

        // The list item (record or GroupResult) whose row holds the element, or null.
        public object ItemOf(Element element)
        {
            for (; element != null && element.Parent != _panel; element = element.Parent) { }
            return element == null ? null : _views.Find(kv => kv.Value == element).Key;
        }

        // Device tap on a row: group headers expand/collapse; records are selected (if SelectionMode allows), then ItemTapped is raised.
        public void NotifyItemTapped(object item)
        {
            ResetSwipe(false);
            if (item is GroupResult group)
            {
                if (AllowGroupExpandCollapse) _dataSource.SetExpanded(group, !group.IsExpand);
            }
            else if (SelectionMode != SelectionMode.None && SelectionGesture == SelectionGesture.Tap)
            {
                SelectedItem = item;
                CurrentItem = item;
            }
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(item));
        }

        // Device swipe on a row: raises SwipeStarted (cancellable) and shows RightSwipeTemplate beside the row; false if not swiped.
        public bool SwipeItem(object item)
        {
            ResetSwipe(false);
            var view = ViewOf(item);
            if (!AllowSwiping || RightSwipeTemplate == null || view == null || item is GroupResult) return false;
            var args = new SwipeStartedEventArgs { ItemIndex = _views.FindIndex(kv => kv.Value == view) };
            SwipeStarted?.Invoke(this, args);
            if (args.Cancel) return false;
            _swipeView = new ContentView { Content = CreateView(RightSwipeTemplate, item), WidthRequest = SwipeOffset, HorizontalOptions = LayoutOptions.End };
            Grid.SetRow(_swipeView, Grid.GetRow(view));
            Grid.SetColumn(_swipeView, Grid.GetColumn(view));
            _panel.Children.Insert(_panel.Children.IndexOf(view) + 1, _swipeView);
            SwipedItem = item;
            return true;
        }

        /// <summary>
        /// The animate flag is ignored and the swipe view is removed at once; the real control can
        /// animate the row back into place.
        /// </summary>
        public void ResetSwipe(bool animate = true)
        {
            if (_swipeView == null) return;
            _panel.Children.Remove(_swipeView);
            _swipeView = null;
            SwipedItem = null;
        }
    }
}
