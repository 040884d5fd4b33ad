// Stand-in for Xamarin.Forms VisualElement and View: bounds, measure/arrange, focus, style, triggers, behaviors, gestures.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Xamarin.Forms
{
    [Flags] public enum MeasureFlags { None = 0, IncludeMargins = 1 }

    public partial class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public VisualElement VisualElement { get; }
        public bool IsFocused { get; }
    }

    public partial class VisualElement : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        static readonly BindablePropertyKey XPropertyKey = BindableProperty.CreateReadOnly(nameof(X), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty XProperty = XPropertyKey.BindableProperty;
        static readonly BindablePropertyKey YPropertyKey = BindableProperty.CreateReadOnly(nameof(Y), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty YProperty = YPropertyKey.BindableProperty;
        static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
        static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;
        public static readonly BindableProperty AnchorXProperty = BindableProperty.Create(nameof(AnchorX), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty AnchorYProperty = BindableProperty.Create(nameof(AnchorY), typeof(double), typeof(VisualElement), .5d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true,
            propertyChanged: (b, o, n) => ((VisualElement)b).InvalidateMeasure());
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d,
            coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).InvalidateMeasure());
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d,
            propertyChanged: (b, o, n) => ((VisualElement)b).InvalidateMeasure());
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly(nameof(IsFocused), typeof(bool), typeof(VisualElement), false);
        public static readonly BindableProperty IsFocusedProperty = IsFocusedPropertyKey.BindableProperty;
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(VisualElement), null,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnStyleChanged((Style)o, (Style)n));

        ResourceDictionary _resources;
        Style _implicitStyle;
        INavigation _navigation;

        public VisualElement()
        {
            Triggers = new AttachedCollection<TriggerBase>(this, (t, o) => t.AttachTo(o), (t, o) => t.DetachFrom(o));
            Behaviors = new AttachedCollection<Behavior>(this, (t, o) => t.AttachTo(o), (t, o) => t.DetachFrom(o));
        }

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public Rectangle Bounds => new Rectangle(X, Y, Width, Height);
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public IList<TriggerBase> Triggers { get; }
        public IList<Behavior> Behaviors { get; }
        public INavigation Navigation => _navigation ??= new NavigationProxy(this);

        public ResourceDictionary Resources
        {
            get => _resources ??= new ResourceDictionary();
            set { _resources = value; OnPropertyChanged(); }
        }
        internal override ResourceDictionary ResourcesOrNull => _resources;

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;
        public event EventHandler MeasureInvalidated;

        /// <summary>
        /// Sets IsFocused and raises Focused itself, returning true whenever the element is
        /// enabled. Xamarin.Forms instead sends a focus request to the platform and returns false
        /// when no renderer handles it.
        /// </summary>
        public bool Focus()
        {
            if (IsFocused) return true;
            if (!IsEnabled) return false;
            SetValue(IsFocusedPropertyKey, true);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        /// <summary>
        /// Clears IsFocused and raises Unfocused directly, whereas Xamarin.Forms only sends an
        /// unfocus request and leaves the change to the platform.
        /// </summary>
        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValue(IsFocusedPropertyKey, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            (oldStyle ?? _implicitStyle)?.Unapply(this);
            (newStyle ?? _implicitStyle)?.Apply(this);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null) return;
            ApplyImplicitStyle();
            foreach (var d in Descendants()) (d as VisualElement)?.ApplyImplicitStyle();
        }

        void ApplyImplicitStyle()
        {
            if (_implicitStyle != null || Style != null) return;
            for (var t = GetType(); t != null && t != typeof(VisualElement); t = t.BaseType)
                if (TryFindResource(t.FullName, out var s) && s is Style st && (t == GetType() || st.ApplyToDerivedTypes))
                {
                    _implicitStyle = st;
                    st.Apply(this);
                    return;
                }
        }

        public void Layout(Rectangle bounds)
        {
            bool sizeChanged = bounds.Width != Width || bounds.Height != Height;
            SetValue(XPropertyKey, bounds.X);
            SetValue(YPropertyKey, bounds.Y);
            SetValue(WidthPropertyKey, bounds.Width);
            SetValue(HeightPropertyKey, bounds.Height);
            if (sizeChanged)
            {
                SizeAllocated(bounds.Width, bounds.Height);
                SizeChanged?.Invoke(this, EventArgs.Empty);
            }
            else RelayoutChildren();
        }

        internal virtual void RelayoutChildren() { }

        protected void SizeAllocated(double width, double height) => OnSizeAllocated(width, height);

        protected virtual void OnSizeAllocated(double width, double height) { }

        public virtual SizeRequest Measure(double widthConstraint, double heightConstraint, MeasureFlags flags = MeasureFlags.None)
        {
            var margin = (flags & MeasureFlags.IncludeMargins) != 0 && this is View v ? v.Margin : default;
            var r = GetSizeRequest(widthConstraint - margin.HorizontalThickness, heightConstraint - margin.VerticalThickness);
            if (margin.IsDefault) return r;
            var add = new Size(margin.HorizontalThickness, margin.VerticalThickness);
            return new SizeRequest(r.Request + add, r.Minimum + add);
        }

        [Obsolete("Use Measure")]
        public virtual SizeRequest GetSizeRequest(double widthConstraint, double heightConstraint)
        {
            if (!IsVisible) return new SizeRequest(Size.Zero);
            double w = WidthRequest, h = HeightRequest;
            var r = OnMeasure(w >= 0 ? w : widthConstraint, h >= 0 ? h : heightConstraint);
            var req = r.Request; var min = r.Minimum;
            if (w >= 0) { req.Width = w; min.Width = w; }
            if (h >= 0) { req.Height = h; min.Height = h; }
            if (MinimumWidthRequest >= 0) min.Width = MinimumWidthRequest;
            if (MinimumHeightRequest >= 0) min.Height = MinimumHeightRequest;
            min.Width = Math.Min(min.Width, req.Width); min.Height = Math.Min(min.Height, req.Height);
            return new SizeRequest(req, min);
        }

        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
#pragma warning disable 618
            => OnSizeRequest(widthConstraint, heightConstraint);
#pragma warning restore 618

        /// <summary>
        /// Xamarin.Forms asks the platform for a native size here and returns a request of -1 by -1
        /// when there is no platform. This stub returns the ContentSize estimate instead, so a
        /// plain element measures as zero by zero.
        /// </summary>
        [Obsolete("Use OnMeasure")]
        protected virtual SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint) => new SizeRequest(ContentSize(widthConstraint, heightConstraint));

        // The size a platform control would need (text views estimate from their text).
        internal virtual Size ContentSize(double widthConstraint, double heightConstraint) => Size.Zero;

        protected void InvalidateMeasure()
        {
            MeasureInvalidated?.Invoke(this, EventArgs.Empty);
            (Parent as Layout)?.OnChildMeasureInvalidatedInternal(this);
        }

        internal static double TextWidth(string text, double fontSize)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            double w = 0;
            foreach (var c in text) w += c > 0x2E80 ? fontSize : fontSize * 0.55;
            return Math.Ceiling(w);
        }

        internal static Size TextSize(string text, double fontSize, double widthConstraint)
        {
            var w = TextWidth(text, fontSize);
            var lines = 1 + (text?.Split('\n').Length - 1 ?? 0);
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && w > widthConstraint) { lines += (int)(w / widthConstraint); w = widthConstraint; }
            return new Size(w, Math.Ceiling(fontSize * 1.3 * lines));
        }
    }

    public partial class View : VisualElement
    {
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness),
            propertyChanged: (b, o, n) => ((View)b).InvalidateMeasure());
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill,
            propertyChanged: (b, o, n) => ((View)b).InvalidateMeasure());
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill,
            propertyChanged: (b, o, n) => ((View)b).InvalidateMeasure());

        public View()
        {
            var g = new ObservableCollection<IGestureRecognizer>();
            g.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (var x in e.NewItems) if (x is Element el) el.Parent = this;
            };
            GestureRecognizers = g;
        }

        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }

        protected override void OnBindingContextChanged()
        {
            foreach (var g in GestureRecognizers) if (g is BindableObject b && (g as Element)?.Parent == this) SetInheritedBindingContext(b, BindingContext);
            base.OnBindingContextChanged();
        }
    }

    public partial interface IGestureRecognizer : System.ComponentModel.INotifyPropertyChanged { }

    public partial class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed partial class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) { Parameter = parameter; }
        public object Parameter { get; }
    }

    public sealed partial class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);
        public System.Windows.Input.ICommand Command { get => (System.Windows.Input.ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }
}
