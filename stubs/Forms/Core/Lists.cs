// Stand-in for Xamarin.Forms templates and lists: DataTemplate, DataTemplateSelector, ListView (cells realized from ItemsSource), Cell, ViewCell, TextCell.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms.Internals
{
    public partial interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }
}

namespace Xamarin.Forms
{
    public partial class ElementTemplate : Internals.IDataTemplate
    {
        internal ElementTemplate() { }
        internal ElementTemplate(Type type) { LoadTemplate = () => Activator.CreateInstance(type); }
        internal ElementTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        public Func<object> LoadTemplate { get; set; }
        public object CreateContent()
        {
            if (LoadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            if (this is DataTemplateSelector) throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            var o = LoadTemplate();
            if (o is BindableObject b && this is DataTemplate dt) dt.ApplyValues(b);
            return o;
        }
    }

    public partial class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();
        public void SetBinding(BindableProperty property, BindingBase binding) { Values.Remove(property); Bindings[property] = binding; }
        public void SetValue(BindableProperty property, object value) { Bindings.Remove(property); Values[property] = value; }
        internal void ApplyValues(BindableObject b)
        {
            foreach (var kv in Values) b.SetValue(kv.Key, kv.Value);
            foreach (var kv in Bindings) b.SetBinding(kv.Key, kv.Value is Binding bb ? bb.Clone() : kv.Value);
        }
    }

    public abstract partial class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public static partial class DataTemplateExtensions
    {
        public static DataTemplate SelectDataTemplate(this DataTemplate self, object item, BindableObject container)
            => self is DataTemplateSelector s ? s.SelectTemplate(item, container) : self;
        public static object CreateContent(this DataTemplate self, object item, BindableObject container)
            => self.SelectDataTemplate(item, container).CreateContent();
    }

    public abstract partial class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public const int DefaultCellHeight = 40;
        public IList<MenuItem> ContextActions { get; } = new List<MenuItem>();
        public double Height { get; set; } = -1;
        /// <summary>
        /// In this stub, a cell's own Height is used whenever it is above zero, and a parent list
        /// whose RowHeight is not above zero gives DefaultCellHeight. Xamarin.Forms differs: it
        /// uses Height only when the parent ListView has HasUnevenRows set, otherwise returns the
        /// list's RowHeight as it stands, and also takes its row height from a parent TableView.
        /// </summary>
        public double RenderHeight => Height > 0 ? Height : (Parent as ListView)?.RowHeight > 0 ? ((ListView)Parent).RowHeight : DefaultCellHeight;
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;
        protected virtual void OnTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        protected virtual void OnAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
        protected virtual void OnDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);
        public void SendTapped() => OnTapped();
        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
    }

    [ContentProperty("View")]
    public partial class ViewCell : Cell
    {
        View _view;
        public View View
        {
            get => _view;
            set
            {
                if (_view == value) return;
                OnPropertyChanging();
                RemoveLogical(_view);
                _view = value;
                AddLogical(value);
                OnPropertyChanged();
            }
        }
    }

    public partial class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);
        /// <summary>
        /// This stub gives Command no propertyChanged callback, so IsEnabled never follows the
        /// command. In Xamarin.Forms, setting Command makes the TextCell set IsEnabled from
        /// CanExecute and update it when CanExecuteChanged is raised.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TextCell), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TextCell), null);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
        }
    }

    public partial class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex) { Group = group; Item = item; ItemIndex = itemIndex; }
        public ItemTappedEventArgs(object group, object item) : this(group, item, -1) { }
        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public partial class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex) { SelectedItem = selectedItem; SelectedItemIndex = selectedItemIndex; }
        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public partial class ListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListView), null,
            propertyChanged: (b, o, n) => ((ListView)b).Realize());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).ItemSelected?.Invoke(b, new SelectedItemChangedEventArgs(n, ((ListView)b).IndexOf(n))));
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(ListViewSelectionMode), typeof(ListView), ListViewSelectionMode.Single);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);

        readonly List<Cell> _cells = new List<Cell>();
        readonly List<object> _items = new List<object>();


        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ListViewSelectionMode SelectionMode { get => (ListViewSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public Color SeparatorColor { get => (Color)GetValue(SeparatorColorProperty); set => SetValue(SeparatorColorProperty, value); }

        // The realized cells, one per item of ItemsSource, in order.
        public IReadOnlyList<Cell> Cells => _cells;

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;


        int IndexOf(object item) => _items.IndexOf(item);

        public void NotifyItemTapped(object item)
        {
            int i = IndexOf(item);
            if (i >= 0 && !_cells[i].IsEnabled) return;
            if (SelectionMode != ListViewSelectionMode.None) SelectedItem = item;
            if (i >= 0) _cells[i].SendTapped();
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, i));
        }

        void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged o) o.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged n) n.CollectionChanged += OnCollectionChanged;
            Realize();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Realize();

        Cell CreateCell(object item)
        {
            Cell cell;
            if (ItemTemplate == null) cell = new TextCell { Text = item?.ToString() };
            else cell = ItemTemplate.CreateContent(item, this) as Cell ?? throw new InvalidOperationException("ItemTemplate must produce a Cell");
            cell.BindingContext = item;
            return cell;
        }

        void Realize()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var keep = new Dictionary<object, Queue<Cell>>();
            for (int i = 0; i < _items.Count; i++)
                if (_items[i] != null) { if (!keep.TryGetValue(_items[i], out var q)) keep[_items[i]] = q = new Queue<Cell>(); q.Enqueue(_cells[i]); }
            var old = _cells.ToList();
            var cells = new List<Cell>();
            foreach (var item in items)
                cells.Add(item != null && keep.TryGetValue(item, out var q) && q.Count > 0 ? q.Dequeue() : CreateCell(item));
            foreach (var c in old) if (!cells.Contains(c)) { RemoveLogical(c); c.SendDisappearing(); }
            _cells.Clear(); _cells.AddRange(cells);
            _items.Clear(); _items.AddRange(items);
            foreach (var c in cells) if (!InternalLogicalChildren.Contains(c)) { AddLogical(c); c.SendAppearing(); }
            InternalLogicalChildren.Sort((a, b) => _cells.IndexOf((Cell)a).CompareTo(_cells.IndexOf((Cell)b)));
            InvalidateMeasure();
        }

        double CellHeight(Cell c, double width)
        {
            if (c.Height > 0) return c.Height;
            if (RowHeight > 0 && !HasUnevenRows) return RowHeight;
            if (c is ViewCell vc && vc.View != null && HasUnevenRows) return vc.View.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
            return RowHeight > 0 ? RowHeight : Cell.DefaultCellHeight;
        }

        internal override Size ContentSize(double w, double h)
        {
            double width = double.IsInfinity(w) ? 360 : w;
            return new Size(width, _cells.Sum(c => CellHeight(c, width)));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            RelayoutChildren();
        }

        internal override void RelayoutChildren()
        {
            double y = 0;
            foreach (var c in _cells)
            {
                var h = CellHeight(c, Width);
                if (c is ViewCell vc && vc.View != null) Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(vc.View, new Rectangle(0, y, Width, h));
                y += h;
            }
        }
    }
}
