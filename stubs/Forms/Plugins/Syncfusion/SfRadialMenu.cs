// Stands in for Syncfusion.SfRadialMenu.XForms: SfRadialMenu (center button that opens/closes the item views) and SfRadialMenuItem.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfRadialMenu.XForms
{
    public enum LayoutType { Default, Custom }

    public partial class SfRadialMenuItem : BindableObject
    {
        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(SfRadialMenuItem), 50d);
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(SfRadialMenuItem), 50d);
        public static readonly BindableProperty SegmentIndexProperty = BindableProperty.Create(nameof(SegmentIndex), typeof(int), typeof(SfRadialMenuItem), -1);
        public static readonly BindableProperty ViewProperty = BindableProperty.Create(nameof(View), typeof(View), typeof(SfRadialMenuItem));
        public double ItemWidth { get => (double)GetValue(ItemWidthProperty); set => SetValue(ItemWidthProperty, value); }
        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public int SegmentIndex { get => (int)GetValue(SegmentIndexProperty); set => SetValue(SegmentIndexProperty, value); }
        public View View { get => (View)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
    }

    // Closed: shows the center button (CenterButtonText). Tapping the menu (its TapGestureRecognizer) or Show() opens it:
    // the center shows CenterButtonBackText and each item's View is shown; Close() or another tap closes it.
    public partial class SfRadialMenu : ContentView
    {
        static BindableProperty Create<T>(string name, T value = default)
            => BindableProperty.Create(name, typeof(T), typeof(SfRadialMenu), value, propertyChanged: (b, o, n) => ((SfRadialMenu)b).Rebuild());

        public static readonly BindableProperty PointProperty = Create<Point>(nameof(Point));
        public static readonly BindableProperty RimRadiusProperty = Create(nameof(RimRadius), 100d);
        public static readonly BindableProperty RimColorProperty = Create(nameof(RimColor), Color.Default);
        public static readonly BindableProperty SelectionColorProperty = Create(nameof(SelectionColor), Color.Default);
        public static readonly BindableProperty AnimationDurationProperty = Create(nameof(AnimationDuration), 300);
        public static readonly BindableProperty EnableCenterButtonAnimationProperty = Create(nameof(EnableCenterButtonAnimation), true);
        public static readonly BindableProperty LayoutTypeProperty = Create(nameof(LayoutType), LayoutType.Default);
        public static readonly BindableProperty VisibleSegmentsCountProperty = Create(nameof(VisibleSegmentsCount), 8);
        public static readonly BindableProperty EnableRotationProperty = Create(nameof(EnableRotation), true);
        public static readonly BindableProperty IsDragEnabledProperty = Create<bool>(nameof(IsDragEnabled));
        public static readonly BindableProperty CenterButtonTextProperty = Create<string>(nameof(CenterButtonText));
        public static readonly BindableProperty CenterButtonBackTextProperty = Create<string>(nameof(CenterButtonBackText));
        public static readonly BindableProperty CenterButtonFontFamilyProperty = Create<string>(nameof(CenterButtonFontFamily));
        public static readonly BindableProperty CenterButtonBackFontFamilyProperty = Create<string>(nameof(CenterButtonBackFontFamily));
        public static readonly BindableProperty CenterButtonFontSizeProperty = Create(nameof(CenterButtonFontSize), 14d);
        public static readonly BindableProperty CenterButtonRadiusProperty = Create(nameof(CenterButtonRadius), 30d);
        public static readonly BindableProperty CenterButtonBorderColorProperty = Create(nameof(CenterButtonBorderColor), Color.Default);
        public static readonly BindableProperty CenterButtonBackgroundColorProperty = Create(nameof(CenterButtonBackgroundColor), Color.Default);

        readonly Grid _panel = new Grid();

        public SfRadialMenu()
        {
            Items.CollectionChanged += (s, e) => Rebuild();
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => { if (IsOpen) Close(); else Show(); };
            GestureRecognizers.Add(tap);
            Content = _panel;
            Rebuild();
        }

        public ObservableCollection<SfRadialMenuItem> Items { get; } = new ObservableCollection<SfRadialMenuItem>();
        public bool IsOpen { get; private set; }
        public Point Point { get => (Point)GetValue(PointProperty); set => SetValue(PointProperty, value); }
        public double RimRadius { get => (double)GetValue(RimRadiusProperty); set => SetValue(RimRadiusProperty, value); }
        public Color RimColor { get => (Color)GetValue(RimColorProperty); set => SetValue(RimColorProperty, value); }
        public Color SelectionColor { get => (Color)GetValue(SelectionColorProperty); set => SetValue(SelectionColorProperty, value); }
        public int AnimationDuration { get => (int)GetValue(AnimationDurationProperty); set => SetValue(AnimationDurationProperty, value); }
        public bool EnableCenterButtonAnimation { get => (bool)GetValue(EnableCenterButtonAnimationProperty); set => SetValue(EnableCenterButtonAnimationProperty, value); }
        public LayoutType LayoutType { get => (LayoutType)GetValue(LayoutTypeProperty); set => SetValue(LayoutTypeProperty, value); }
        public int VisibleSegmentsCount { get => (int)GetValue(VisibleSegmentsCountProperty); set => SetValue(VisibleSegmentsCountProperty, value); }
        public bool EnableRotation { get => (bool)GetValue(EnableRotationProperty); set => SetValue(EnableRotationProperty, value); }
        public bool IsDragEnabled { get => (bool)GetValue(IsDragEnabledProperty); set => SetValue(IsDragEnabledProperty, value); }
        public string CenterButtonText { get => (string)GetValue(CenterButtonTextProperty); set => SetValue(CenterButtonTextProperty, value); }
        public string CenterButtonBackText { get => (string)GetValue(CenterButtonBackTextProperty); set => SetValue(CenterButtonBackTextProperty, value); }
        public string CenterButtonFontFamily { get => (string)GetValue(CenterButtonFontFamilyProperty); set => SetValue(CenterButtonFontFamilyProperty, value); }
        public string CenterButtonBackFontFamily { get => (string)GetValue(CenterButtonBackFontFamilyProperty); set => SetValue(CenterButtonBackFontFamilyProperty, value); }
        public double CenterButtonFontSize { get => (double)GetValue(CenterButtonFontSizeProperty); set => SetValue(CenterButtonFontSizeProperty, value); }
        public double CenterButtonRadius { get => (double)GetValue(CenterButtonRadiusProperty); set => SetValue(CenterButtonRadiusProperty, value); }
        public Color CenterButtonBorderColor { get => (Color)GetValue(CenterButtonBorderColorProperty); set => SetValue(CenterButtonBorderColorProperty, value); }
        public Color CenterButtonBackgroundColor { get => (Color)GetValue(CenterButtonBackgroundColorProperty); set => SetValue(CenterButtonBackgroundColorProperty, value); }

        public void Show() { IsOpen = true; Rebuild(); }

        public void Close() { IsOpen = false; Rebuild(); }

        /// <summary>
        /// Each open item's View goes into the same single Grid cell as the center label, so they
        /// overlap, while the library places items around the rim. This stub never reads Point,
        /// RimRadius, the rim, selection or border colors, CenterButtonRadius, LayoutType,
        /// VisibleSegmentsCount, SegmentIndex, rotation, drag or animation settings.
        /// </summary>
        void Rebuild()
        {
            _panel.Children.Clear();
            _panel.Children.Add(new Label
            {
                Text = IsOpen ? CenterButtonBackText : CenterButtonText,
                FontFamily = IsOpen ? CenterButtonBackFontFamily : CenterButtonFontFamily,
                FontSize = CenterButtonFontSize,
                BackgroundColor = CenterButtonBackgroundColor
            });
            if (!IsOpen) return;
            foreach (var item in Items)
            {
                if (item.View == null) continue;
                item.View.WidthRequest = item.ItemWidth;
                item.View.HeightRequest = item.ItemHeight;
                _panel.Children.Add(item.View);
            }
        }
    }
}
