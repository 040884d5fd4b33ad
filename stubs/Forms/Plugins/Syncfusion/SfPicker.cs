// Stands in for Syncfusion.SfPicker.XForms: SfPicker, a single-column picker whose SelectedIndex and SelectedItem follow each other.
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    // Device: set SelectedItem (or SelectedIndex) to choose an entry of ItemsSource.
    public partial class SfPicker : View
    {
        static BindableProperty Create<T>(string name, T value = default)
            => BindableProperty.Create(name, typeof(T), typeof(SfPicker), value);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfPicker), null,
            propertyChanged: (b, o, n) => ((SfPicker)b).SyncItem());
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfPicker), -1,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPicker)b).SyncItem());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfPicker)b).SyncIndex());
        /// <summary>
        /// No code in this stub reads the appearance and layout properties declared from here down;
        /// they are only stored, while the library's picker applies them to what it shows.
        /// </summary>
        public static readonly BindableProperty SelectedItemTextColorProperty = Create(nameof(SelectedItemTextColor), Color.Default);
        public static readonly BindableProperty UnSelectedItemTextColorProperty = Create(nameof(UnSelectedItemTextColor), Color.Default);
        public static readonly BindableProperty SelectionBackgroundColorProperty = Create(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty ShowColumnHeaderProperty = Create<bool>(nameof(ShowColumnHeader));
        public static readonly BindableProperty ShowHeaderProperty = Create(nameof(ShowHeader), true);
        public static readonly BindableProperty ShowFooterProperty = Create<bool>(nameof(ShowFooter));
        public static readonly BindableProperty SelectedItemFontAttributeProperty = Create(nameof(SelectedItemFontAttribute), FontAttributes.None);
        public static readonly BindableProperty SelectedItemFontSizeProperty = Create(nameof(SelectedItemFontSize), 14d);
        public static readonly BindableProperty UnSelectedItemFontSizeProperty = Create(nameof(UnSelectedItemFontSize), 14d);
        public static readonly BindableProperty PickerHeightProperty = Create(nameof(PickerHeight), 400d);

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public Color SelectedItemTextColor { get => (Color)GetValue(SelectedItemTextColorProperty); set => SetValue(SelectedItemTextColorProperty, value); }
        public Color UnSelectedItemTextColor { get => (Color)GetValue(UnSelectedItemTextColorProperty); set => SetValue(UnSelectedItemTextColorProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public bool ShowColumnHeader { get => (bool)GetValue(ShowColumnHeaderProperty); set => SetValue(ShowColumnHeaderProperty, value); }
        public bool ShowHeader { get => (bool)GetValue(ShowHeaderProperty); set => SetValue(ShowHeaderProperty, value); }
        public bool ShowFooter { get => (bool)GetValue(ShowFooterProperty); set => SetValue(ShowFooterProperty, value); }
        public FontAttributes SelectedItemFontAttribute { get => (FontAttributes)GetValue(SelectedItemFontAttributeProperty); set => SetValue(SelectedItemFontAttributeProperty, value); }
        public double SelectedItemFontSize { get => (double)GetValue(SelectedItemFontSizeProperty); set => SetValue(SelectedItemFontSizeProperty, value); }
        public double UnSelectedItemFontSize { get => (double)GetValue(UnSelectedItemFontSizeProperty); set => SetValue(UnSelectedItemFontSizeProperty, value); }
        public double PickerHeight { get => (double)GetValue(PickerHeightProperty); set => SetValue(PickerHeightProperty, value); }

        object[] Items => (ItemsSource as IEnumerable)?.Cast<object>().ToArray() ?? new object[0];

        void SyncItem()
        {
            var items = Items;
            SelectedItem = SelectedIndex >= 0 && SelectedIndex < items.Length ? items[SelectedIndex] : null;
        }

        void SyncIndex()
        {
            var index = System.Array.IndexOf(Items, SelectedItem);
            if (index >= 0) SelectedIndex = index;
        }
    }
}
