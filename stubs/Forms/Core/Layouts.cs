// Stand-in for Xamarin.Forms layouts: Layout, Layout<T>, ContentView, Frame, Grid, StackLayout, ScrollView, AbsoluteLayout (measure and arrange).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public abstract partial class Layout : View
    {
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness),
            propertyChanged: (b, o, n) => ((Layout)b).InvalidateLayout(), defaultValueCreator: b => b is Frame ? new Thickness(20) : default);

        internal readonly ObservableCollection<Element> InternalChildren = new ObservableCollection<Element>();

        protected Layout()
        {
            InternalChildren.CollectionChanged += OnInternalCollectionChanged;
        }

        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IReadOnlyList<Element> Children => InternalChildren;


        void OnInternalCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Element c in e.OldItems)
                {
                    if (c is VisualElement v) v.MeasureInvalidated -= OnChildMeasureInvalidated;
                    RemoveLogical(c);
                }
            if (e.NewItems != null)
            {
                int i = e.NewStartingIndex;
                foreach (Element c in e.NewItems)
                {
                    if (c.Parent is Layout old && old != this) old.InternalChildren.Remove(c);
                    InsertLogical(i < 0 ? InternalLogicalChildren.Count : i++, c);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (var c in InternalLogicalChildren.ToList()) RemoveLogical(c);
            InvalidateLayout();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is View v) OnChildAdded(v);
        }

        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child);
            if (child is View v) OnChildRemoved(v);
        }

        protected virtual void OnChildAdded(View view) { }
        protected virtual void OnChildRemoved(View view) { }

        void OnChildMeasureInvalidated(object sender, EventArgs e) => OnChildMeasureInvalidated();
        internal void OnChildMeasureInvalidatedInternal(VisualElement child) => OnChildMeasureInvalidated();
        protected virtual void OnChildMeasureInvalidated() => InvalidateLayout();

        protected virtual void InvalidateLayout() => InvalidateMeasure();

        public void ForceLayout() => UpdateChildrenLayout();

        protected abstract void LayoutChildren(double x, double y, double width, double height);

        protected void UpdateChildrenLayout()
        {
            if (Width <= 0 || Height <= 0) return;
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
        }

        internal override void RelayoutChildren() => UpdateChildrenLayout();

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateChildrenLayout();
        }

        public static void LayoutChildIntoBoundingRegion(VisualElement child, Rectangle region)
        {
            if (child is View view)
            {
                var m = view.Margin;
                region = new Rectangle(region.X + m.Left, region.Y + m.Top, Math.Max(0, region.Width - m.HorizontalThickness), Math.Max(0, region.Height - m.VerticalThickness));
                var h = view.HorizontalOptions.Alignment; var v = view.VerticalOptions.Alignment;
                if (h != LayoutAlignment.Fill || v != LayoutAlignment.Fill)
                {
                    var req = child.Measure(region.Width, region.Height).Request;
                    if (h != LayoutAlignment.Fill)
                    {
                        var diff = Math.Max(0, region.Width - req.Width);
                        region.X += (int)(diff * Factor(h)); region.Width -= diff;
                    }
                    if (v != LayoutAlignment.Fill)
                    {
                        var diff = Math.Max(0, region.Height - req.Height);
                        region.Y += (int)(diff * Factor(v)); region.Height -= diff;
                    }
                }
            }
            child.Layout(region);
        }

        static double Factor(LayoutAlignment a) => a == LayoutAlignment.Center ? .5 : a == LayoutAlignment.End ? 1 : 0;

        internal static IEnumerable<View> Visible(IEnumerable<Element> children) => children.OfType<View>().Where(c => c.IsVisible);

        // Measure that pads the content size with Padding (used by ContentView/Frame/ScrollView).
        internal SizeRequest MeasureSingle(View content, double w, double h)
        {
            var p = Padding;
            if (content == null || !content.IsVisible) return new SizeRequest(new Size(p.HorizontalThickness, p.VerticalThickness));
            var r = content.Measure(w - p.HorizontalThickness, h - p.VerticalThickness, MeasureFlags.IncludeMargins).Request;
            return new SizeRequest(new Size(r.Width + p.HorizontalThickness, r.Height + p.VerticalThickness));
        }
    }

    public partial interface IViewContainer<T> where T : VisualElement
    {
        IList<T> Children { get; }
    }

    // The typed view of a Layout's children (Add moves a view from its old layout).
    public partial class ElementCollection<T> : IList<T>, INotifyCollectionChanged where T : Element
    {
        readonly ObservableCollection<Element> _inner;
        internal ElementCollection(ObservableCollection<Element> inner) { _inner = inner; }
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _inner.CollectionChanged += value;
            remove => _inner.CollectionChanged -= value;
        }
        public T this[int index] { get => (T)_inner[index]; set => _inner[index] = value; }
        public int Count => _inner.Count;
        public bool IsReadOnly => false;
        public void Add(T item) { if (item.Parent is Layout l) l.InternalChildren.Remove(item); _inner.Add(item); }
        public void Clear() => _inner.Clear();
        public bool Contains(T item) => _inner.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) { foreach (var x in _inner) array[arrayIndex++] = (T)x; }
        public IEnumerator<T> GetEnumerator() => _inner.Cast<T>().GetEnumerator();
        public int IndexOf(T item) => _inner.IndexOf(item);
        public void Insert(int index, T item) { if (item.Parent is Layout l) l.InternalChildren.Remove(item); _inner.Insert(Math.Min(index, _inner.Count), item); }
        public bool Remove(T item) => _inner.Remove(item);
        public void RemoveAt(int index) => _inner.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Children")]
    public abstract partial class Layout<T> : Layout, IViewContainer<T> where T : View
    {
        ElementCollection<T> _children;
        public new IList<T> Children => _children ??= CreateChildren();
        internal virtual ElementCollection<T> CreateChildren() => new ElementCollection<T>(InternalChildren);
        protected virtual void OnAdded(T view) { }
        protected virtual void OnRemoved(T view) { }
        protected override void OnChildAdded(Element child) { base.OnChildAdded(child); if (child is T t) OnAdded(t); }
        protected override void OnChildRemoved(Element child) { base.OnChildRemoved(child); if (child is T t) OnRemoved(t); }
    }

    [ContentProperty("Content")]
    public partial class ContentView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
            propertyChanged: (b, o, n) =>
            {
                var cv = (ContentView)b;
                if (o != null) cv.InternalChildren.Remove((View)o);
                if (n != null) cv.InternalChildren.Add((View)n);
            });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content != null) LayoutChildIntoBoundingRegion(Content, new Rectangle(x, y, width, height));
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => MeasureSingle(Content, widthConstraint, heightConstraint);
    }

    public partial class Frame : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Frame), Color.Default);
        public static readonly BindableProperty OutlineColorProperty = BorderColorProperty;
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1.0f);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color OutlineColor { get => BorderColor; set => BorderColor = value; }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public sealed partial class StackLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical,
            propertyChanged: (b, o, n) => ((StackLayout)b).InvalidateLayout());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d,
            propertyChanged: (b, o, n) => ((StackLayout)b).InvalidateLayout());
        public StackOrientation Orientation { get => (StackOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }

        List<(View, Size)> MeasureChildren(double w, double h)
        {
            bool vert = Orientation == StackOrientation.Vertical;
            return Visible(InternalChildren).Select(c => (c, c.Measure(vert ? w : double.PositiveInfinity, vert ? double.PositiveInfinity : h, MeasureFlags.IncludeMargins).Request)).ToList();
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var p = Padding;
            var items = MeasureChildren(widthConstraint - p.HorizontalThickness, heightConstraint - p.VerticalThickness);
            double along = 0, across = 0;
            bool vert = Orientation == StackOrientation.Vertical;
            foreach (var (_, s) in items) { along += vert ? s.Height : s.Width; across = Math.Max(across, vert ? s.Width : s.Height); }
            along += Math.Max(0, items.Count - 1) * Spacing;
            return new SizeRequest(vert ? new Size(across + p.HorizontalThickness, along + p.VerticalThickness) : new Size(along + p.HorizontalThickness, across + p.VerticalThickness));
        }

        /// <summary>
        /// Children always get their full measured length along the stack, so when they need more
        /// than the available space the later ones are placed past the edge; Xamarin.Forms'
        /// StackLayout instead compresses the children toward their minimum sizes in that case.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            bool vert = Orientation == StackOrientation.Vertical;
            var items = MeasureChildren(width, height);
            double total = items.Sum(i => vert ? i.Item2.Height : i.Item2.Width) + Math.Max(0, items.Count - 1) * Spacing;
            int expanders = items.Count(i => vert ? i.Item1.VerticalOptions.Expands : i.Item1.HorizontalOptions.Expands);
            double extra = expanders > 0 ? Math.Max(0, (vert ? height : width) - total) / expanders : 0;
            double pos = vert ? y : x;
            foreach (var (c, s) in items)
            {
                bool exp = vert ? c.VerticalOptions.Expands : c.HorizontalOptions.Expands;
                double len = (vert ? s.Height : s.Width) + (exp ? extra : 0);
                LayoutChildIntoBoundingRegion(c, vert ? new Rectangle(x, pos, width, len) : new Rectangle(pos, y, len, height));
                pos += len + Spacing;
            }
        }
    }

    public abstract partial class DefinitionCollection<T> : IList<T>, INotifyCollectionChanged where T : class
    {
        readonly ObservableCollection<T> _inner = new ObservableCollection<T>();
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add => _inner.CollectionChanged += value;
            remove => _inner.CollectionChanged -= value;
        }
        /// <summary>
        /// The collection never subscribes to its items' SizeChanged, so this event fires only when
        /// RaiseItemSizeChanged is called; Xamarin.Forms' DefinitionCollection raises
        /// ItemSizeChanged itself whenever a definition it holds changes size.
        /// </summary>
        public event EventHandler ItemSizeChanged;
        internal void RaiseItemSizeChanged() => ItemSizeChanged?.Invoke(this, EventArgs.Empty);
        public T this[int index] { get => _inner[index]; set => _inner[index] = value; }
        public int Count => _inner.Count;
        public bool IsReadOnly => false;
        public void Add(T item) => _inner.Add(item);
        public void Clear() => _inner.Clear();
        public bool Contains(T item) => _inner.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _inner.CopyTo(array, arrayIndex);
        public IEnumerator<T> GetEnumerator() => _inner.GetEnumerator();
        public int IndexOf(T item) => _inner.IndexOf(item);
        public void Insert(int index, T item) => _inner.Insert(index, item);
        public bool Remove(T item) => _inner.Remove(item);
        public void RemoveAt(int index) => _inner.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed partial class RowDefinitionCollection : DefinitionCollection<RowDefinition> { }
    public sealed partial class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition> { }

    public sealed partial class RowDefinition : BindableObject
    {
        public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((RowDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public GridLength Height { get => (GridLength)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
        public event EventHandler SizeChanged;
    }

    public sealed partial class ColumnDefinition : BindableObject
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star,
            propertyChanged: (b, o, n) => ((ColumnDefinition)b).SizeChanged?.Invoke(b, EventArgs.Empty));
        public GridLength Width { get => (GridLength)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public event EventHandler SizeChanged;
    }

    public partial class Grid : Layout<View>
    {
        /// <summary>
        /// Row and Column accept any int here, negative values included; Xamarin.Forms validates
        /// them as zero or more and throws ArgumentException from SetValue otherwise.
        /// </summary>
        public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0, propertyChanged: ChildMoved);
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0, propertyChanged: ChildMoved);
        /// <summary>
        /// RowSpan and ColumnSpan accept any int here, zero and negative values too; Xamarin.Forms
        /// only accepts spans of 1 or more and throws ArgumentException from SetValue otherwise.
        /// </summary>
        public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1, propertyChanged: ChildMoved);
        public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1, propertyChanged: ChildMoved);
        public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d,
            propertyChanged: (b, o, n) => ((Grid)b).InvalidateLayout());
        public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d,
            propertyChanged: (b, o, n) => ((Grid)b).InvalidateLayout());
        /// <summary>
        /// Assigning a new collection only invalidates the layout: the handlers hooked in the
        /// constructor stay on the default collections, so later changes to the new collection or
        /// to its definitions do not invalidate the grid, whereas Xamarin.Forms moves its
        /// ItemSizeChanged handler to the new collection.
        /// </summary>
        public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
            propertyChanged: (b, o, n) => ((Grid)b).InvalidateLayout(), defaultValueCreator: b => new RowDefinitionCollection());
        public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
            propertyChanged: (b, o, n) => ((Grid)b).InvalidateLayout(), defaultValueCreator: b => new ColumnDefinitionCollection());

        static void ChildMoved(BindableObject b, object o, object n) => ((b as Element)?.Parent as Grid)?.InvalidateLayout();

        public partial interface IGridList<T> : IList<T> where T : View
        {
            void Add(View view, int left, int top);
            void Add(View view, int left, int right, int top, int bottom);
            void AddHorizontal(View view);
            void AddVertical(View view);
        }

        sealed class GridElementCollection : ElementCollection<View>, IGridList<View>
        {
            readonly Grid _grid;
            public GridElementCollection(Grid grid) : base(grid.InternalChildren) { _grid = grid; }
            /// <summary>
            /// No range check is made here; Xamarin.Forms throws ArgumentOutOfRangeException for a
            /// negative left or top.
            /// </summary>
            public void Add(View view, int left, int top)
            {
                SetRow(view, top); SetColumn(view, left); SetRowSpan(view, 1); SetColumnSpan(view, 1);
                Add(view);
            }
            /// <summary>
            /// Spans are taken straight from right - left and bottom - top, so equal or reversed
            /// bounds give a span of zero or less; Xamarin.Forms throws ArgumentOutOfRangeException
            /// when left or top is negative, or when right is not greater than left or bottom not
            /// greater than top.
            /// </summary>
            public void Add(View view, int left, int right, int top, int bottom)
            {
                SetRow(view, top); SetColumn(view, left); SetRowSpan(view, bottom - top); SetColumnSpan(view, right - left);
                Add(view);
            }
            public void AddHorizontal(View view)
            {
                int col = Count == 0 ? 0 : this.Max(v => GetColumn(v) + GetColumnSpan(v));
                Add(view, col, 0);
            }
            public void AddVertical(View view)
            {
                int row = Count == 0 ? 0 : this.Max(v => GetRow(v) + GetRowSpan(v));
                Add(view, 0, row);
            }
        }

        public Grid()
        {
            RowDefinitions.ItemSizeChanged += (s, e) => InvalidateLayout();
            ColumnDefinitions.ItemSizeChanged += (s, e) => InvalidateLayout();
            RowDefinitions.CollectionChanged += OnDefinitionsChanged;
            ColumnDefinitions.CollectionChanged += OnDefinitionsChanged;
        }

        void OnDefinitionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var d in e.NewItems)
                {
                    if (d is RowDefinition r) r.SizeChanged += (s, a) => InvalidateLayout();
                    if (d is ColumnDefinition c) c.SizeChanged += (s, a) => InvalidateLayout();
                }
            InvalidateLayout();
        }

        internal override ElementCollection<View> CreateChildren() => new GridElementCollection(this);
        public new IGridList<View> Children => (IGridList<View>)base.Children;
        public RowDefinitionCollection RowDefinitions { get => (RowDefinitionCollection)GetValue(RowDefinitionsProperty); set => SetValue(RowDefinitionsProperty, value); }
        public ColumnDefinitionCollection ColumnDefinitions { get => (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); set => SetValue(ColumnDefinitionsProperty, value); }
        public double RowSpacing { get => (double)GetValue(RowSpacingProperty); set => SetValue(RowSpacingProperty, value); }
        public double ColumnSpacing { get => (double)GetValue(ColumnSpacingProperty); set => SetValue(ColumnSpacingProperty, value); }

        public static int GetRow(BindableObject bindable) => (int)bindable.GetValue(RowProperty);
        public static int GetColumn(BindableObject bindable) => (int)bindable.GetValue(ColumnProperty);
        public static int GetRowSpan(BindableObject bindable) => (int)bindable.GetValue(RowSpanProperty);
        public static int GetColumnSpan(BindableObject bindable) => (int)bindable.GetValue(ColumnSpanProperty);
        public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
        public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
        public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);

        // Sizes of the columns (or rows) for the given space; infinite space makes star tracks size to content.
        double[] Tracks(bool cols, double space, double otherSpace, double[] otherTracks)
        {
            var defs = cols ? ColumnDefinitions.Select(d => d.Width).ToList() : RowDefinitions.Select(d => d.Height).ToList();
            var kids = Visible(InternalChildren).ToList();
            int needed = kids.Count == 0 ? 0 : kids.Max(k => (cols ? GetColumn(k) : GetRow(k)) + 1);
            while (defs.Count < Math.Max(1, needed)) defs.Add(GridLength.Star);
            int n = defs.Count;
            var size = new double[n];
            double spacing = cols ? ColumnSpacing : RowSpacing;
            bool inf = double.IsInfinity(space);
            double Cross(View k)
            {
                if (otherTracks == null) return double.PositiveInfinity;
                int start = cols ? GetRow(k) : GetColumn(k), span = cols ? GetRowSpan(k) : GetColumnSpan(k);
                double s = 0;
                for (int i = start; i < Math.Min(otherTracks.Length, start + span); i++) s += otherTracks[i];
                return s + Math.Max(0, span - 1) * (cols ? RowSpacing : ColumnSpacing);
            }
            double Need(View k)
            {
                var r = cols ? k.Measure(double.PositiveInfinity, Cross(k), MeasureFlags.IncludeMargins).Request.Width
                             : k.Measure(Cross(k), double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                return r;
            }
            for (int i = 0; i < n; i++)
            {
                var d = defs[i];
                if (d.IsAbsolute) size[i] = d.Value;
                else if (d.IsAuto || inf)
                {
                    double m = 0;
                    foreach (var k in kids)
                        if ((cols ? GetColumn(k) : GetRow(k)) == i && (cols ? GetColumnSpan(k) : GetRowSpan(k)) == 1) m = Math.Max(m, Need(k));
                    size[i] = m;
                }
            }
            if (inf)
            {
                double unit = 0;
                for (int i = 0; i < n; i++) if (defs[i].IsStar && defs[i].Value > 0) unit = Math.Max(unit, size[i] / defs[i].Value);
                for (int i = 0; i < n; i++) if (defs[i].IsStar) size[i] = unit * defs[i].Value;
                return size;
            }
            double fixedSum = 0, stars = 0;
            for (int i = 0; i < n; i++) { if (defs[i].IsStar) stars += defs[i].Value; else fixedSum += size[i]; }
            double rest = Math.Max(0, space - fixedSum - spacing * (n - 1));
            for (int i = 0; i < n; i++) if (defs[i].IsStar) size[i] = stars > 0 ? rest * defs[i].Value / stars : 0;
            return size;
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var p = Padding;
            double w = widthConstraint - p.HorizontalThickness, h = heightConstraint - p.VerticalThickness, inf = double.PositiveInfinity;
            var cols = Tracks(true, w, h, null);
            var colsContent = double.IsInfinity(w) ? cols : Tracks(true, inf, h, null);
            var rows = Tracks(false, inf, w, cols);
            double W = Math.Min(w, colsContent.Sum() + ColumnSpacing * (cols.Length - 1));
            double H = Math.Min(h, rows.Sum() + RowSpacing * (rows.Length - 1));
            return new SizeRequest(new Size(W + p.HorizontalThickness, H + p.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var cols = Tracks(true, width, height, null);
            var rows = Tracks(false, height, width, cols);
            foreach (var k in Visible(InternalChildren))
            {
                int c = Math.Min(GetColumn(k), cols.Length - 1), r = Math.Min(GetRow(k), rows.Length - 1);
                int cs = Math.Max(1, Math.Min(GetColumnSpan(k), cols.Length - c)), rs = Math.Max(1, Math.Min(GetRowSpan(k), rows.Length - r));
                double cx = x + cols.Take(c).Sum() + c * ColumnSpacing, cy = y + rows.Take(r).Sum() + r * RowSpacing;
                double cw = cols.Skip(c).Take(cs).Sum() + (cs - 1) * ColumnSpacing, ch = rows.Skip(r).Take(rs).Sum() + (rs - 1) * RowSpacing;
                LayoutChildIntoBoundingRegion(k, new Rectangle(cx, cy, cw, ch));
            }
        }
    }

    [ContentProperty("Content")]
    public partial class ScrollView : Layout
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
            propertyChanged: (b, o, n) =>
            {
                var sv = (ScrollView)b;
                if (o != null) sv.InternalChildren.Remove((View)o);
                if (n != null) sv.InternalChildren.Add((View)n);
            });
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(ScrollOrientation), typeof(ScrollView), ScrollOrientation.Vertical);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ScrollView), ScrollBarVisibility.Default);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public ScrollOrientation Orientation { get => (ScrollOrientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            bool h = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool v = Orientation != ScrollOrientation.Horizontal && Orientation != ScrollOrientation.Neither;
            var r = MeasureSingle(Content, h ? double.PositiveInfinity : widthConstraint, v ? double.PositiveInfinity : heightConstraint).Request;
            return new SizeRequest(new Size(Math.Min(r.Width, widthConstraint), Math.Min(r.Height, heightConstraint)));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Content == null) return;
            bool h = Orientation == ScrollOrientation.Horizontal || Orientation == ScrollOrientation.Both;
            bool v = Orientation != ScrollOrientation.Horizontal && Orientation != ScrollOrientation.Neither;
            var r = Content.Measure(h ? double.PositiveInfinity : width, v ? double.PositiveInfinity : height, MeasureFlags.IncludeMargins).Request;
            var size = new Size(h ? Math.Max(width, r.Width) : width, v ? Math.Max(height, r.Height) : height);
            LayoutChildIntoBoundingRegion(Content, new Rectangle(new Point(x, y), size));
        }
    }

    public partial class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(Rectangle), typeof(AbsoluteLayout), new Rectangle(0, 0, AutoSize, AutoSize),
            propertyChanged: (b, o, n) => ((b as Element)?.Parent as AbsoluteLayout)?.InvalidateLayout());
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(AbsoluteLayoutFlags), typeof(AbsoluteLayout), AbsoluteLayoutFlags.None,
            propertyChanged: (b, o, n) => ((b as Element)?.Parent as AbsoluteLayout)?.InvalidateLayout());
        public static double AutoSize => -1;

        public static Rectangle GetLayoutBounds(BindableObject bindable) => (Rectangle)bindable.GetValue(LayoutBoundsProperty);
        public static AbsoluteLayoutFlags GetLayoutFlags(BindableObject bindable) => (AbsoluteLayoutFlags)bindable.GetValue(LayoutFlagsProperty);
        public static void SetLayoutBounds(BindableObject bindable, Rectangle bounds) => bindable.SetValue(LayoutBoundsProperty, bounds);
        public static void SetLayoutFlags(BindableObject bindable, AbsoluteLayoutFlags flags) => bindable.SetValue(LayoutFlagsProperty, flags);

        public partial interface IAbsoluteList<T> : IList<T> where T : View
        {
            void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None);
            void Add(View view, Point position);
        }

        sealed class AbsoluteElementCollection : ElementCollection<View>, IAbsoluteList<View>
        {
            public AbsoluteElementCollection(AbsoluteLayout l) : base(l.InternalChildren) { }
            public void Add(View view, Rectangle bounds, AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.None)
            {
                SetLayoutBounds(view, bounds); SetLayoutFlags(view, flags);
                Add(view);
            }
            public void Add(View view, Point position)
            {
                SetLayoutBounds(view, new Rectangle(position.X, position.Y, AutoSize, AutoSize));
                Add(view);
            }
        }

        internal override ElementCollection<View> CreateChildren() => new AbsoluteElementCollection(this);
        public new IAbsoluteList<View> Children => (IAbsoluteList<View>)base.Children;

        Rectangle Compute(View child, double width, double height)
        {
            var b = GetLayoutBounds(child);
            var f = GetLayoutFlags(child);
            bool wp = (f & AbsoluteLayoutFlags.WidthProportional) != 0, hp = (f & AbsoluteLayoutFlags.HeightProportional) != 0;
            double w = wp ? b.Width * width : b.Width, h = hp ? b.Height * height : b.Height;
            if (b.Width < 0 || b.Height < 0)
            {
                var req = child.Measure(width, height, MeasureFlags.IncludeMargins).Request;
                if (b.Width < 0) w = req.Width;
                if (b.Height < 0) h = req.Height;
            }
            double x = (f & AbsoluteLayoutFlags.XProportional) != 0 ? (width - w) * b.X : b.X;
            double y = (f & AbsoluteLayoutFlags.YProportional) != 0 ? (height - h) * b.Y : b.Y;
            return new Rectangle(x, y, w, h);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double w = 0, h = 0;
            foreach (var c in Visible(InternalChildren))
            {
                var r = Compute(c, double.IsInfinity(widthConstraint) ? 0 : widthConstraint, double.IsInfinity(heightConstraint) ? 0 : heightConstraint);
                w = Math.Max(w, r.Right); h = Math.Max(h, r.Bottom);
            }
            return new SizeRequest(new Size(w + Padding.HorizontalThickness, h + Padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in Visible(InternalChildren))
                LayoutChildIntoBoundingRegion(c, Compute(c, width, height).Offset(x, y));
        }
    }
}
