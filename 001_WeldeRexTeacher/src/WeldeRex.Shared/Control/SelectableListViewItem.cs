/*
 * Renders a selectable item as a Grid holding a colored ShapeView with a centered label, plus an
 * optional mark image. The bindable properties drive the colors. Selection wins: a selected item
 * uses SelectedColor. Otherwise SpecialState uses StateColor, and the normal look is white. Text
 * uses FillTextColor in the first two cases and NormalTextColor in the last. Text, FontSize and
 * FontAttributes reach the label through bindings set in the constructor, while color changes are
 * pushed by property callbacks.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using XFShapeView;

namespace WeldeRex.Shared.Control {
    public class SelectableListViewItem : Grid {
        /// <summary>
        /// The lambda is passed in the propertyChanging slot of BindableProperty.Create, so it runs
        /// before the value is stored and reads newValue rather than the property. Choosing Box
        /// also rounds the corners with a radius of 10.
        /// </summary>
        public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create("ShapeType", typeof(ShapeType), typeof(SelectableListViewItem), ShapeType.Circle, BindingMode.OneWay, null, null, (BindableObject bindable, object oldValue, object newValue) => {
            var view = bindable as SelectableListViewItem;
            view._contianer.ShapeType = (ShapeType)newValue;
            if (view._contianer.ShapeType == ShapeType.Box)
                view._contianer.CornerRadius = 10;
        });
        public ShapeType ShapeType {
            get { return (ShapeType)GetValue(ShapeTypeProperty); }
            set {
                // Equal values are ignored; otherwise the value is stored and a change is
                // announced under the caller's member name.
                if (ShapeType == value)
                    return;
                SetValue(ShapeTypeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Also a propertyChanging callback; the container is repainted only while the item is
        /// selected, otherwise the color waits until IsSelected turns true.
        /// </summary>
        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create("SelectedColor", typeof(Color), typeof(SelectableListViewItem), Color.White, BindingMode.OneWay, null, null, (BindableObject bindable, object oldValue, object newValue) => {
            var view = bindable as SelectableListViewItem;
            if (view.IsSelected)
                view._contianer.Color = (Color)newValue;
        });
        public Color SelectedColor {
            get { return (Color)GetValue(SelectedColorProperty); }
            set {
                if (SelectedColor == value)
                    return;
                SetValue(SelectedColorProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(SelectableListViewItem), null, BindingMode.OneWay, null, null, null, null);
        public string Text {
            get { return (string)GetValue(TextProperty); }
            set {
                if (string.Equals(Text, value, StringComparison.Ordinal))
                    return;
                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Applied to the label only in the normal state, when the item is neither selected nor in
        /// the special state.
        /// </summary>
        public static readonly BindableProperty NormalTextColorProperty = BindableProperty.Create("NormalTextColor", typeof(Color), typeof(SelectableListViewItem), Color.Default, BindingMode.OneWay, null, (BindableObject bindable, object oldValue, object newValue) => {
            var view = bindable as SelectableListViewItem;
            if (view.IsSelected == false && view.SpecialState == false)
                view._label.TextColor = (Color)newValue;
        }, null, null);
        public Color NormalTextColor {
            get { return (Color)GetValue(NormalTextColorProperty); }
            set {
                if (NormalTextColor == value)
                    return;
                SetValue(NormalTextColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Applied to the label whenever the item is selected or in the special state.
        /// </summary>
        public static readonly BindableProperty FillTextColorProperty = BindableProperty.Create("FillTextColor", typeof(Color), typeof(SelectableListViewItem), Color.White, BindingMode.OneWay, null, (BindableObject bindable, object oldValue, object newValue) => {
            var view = bindable as SelectableListViewItem;
            if (view.IsSelected == true || view.SpecialState == true)
                view._label.TextColor = (Color)newValue;
        }, null, null);
        public Color FillTextColor {
            get { return (Color)GetValue(FillTextColorProperty); }
            set {
                if (FillTextColor == value)
                    return;
                SetValue(FillTextColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Defaults to the platform's default Label size; the TypeConverter lets XAML give named
        /// sizes as well as numbers.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(SelectableListViewItem), Device.GetNamedSize(NamedSize.Default, typeof(Label)), BindingMode.OneWay, null, null, null, null);
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize {
            get { return (double)GetValue(FontSizeProperty); }
            set {
                if (FontSize == value)
                    return;
                SetValue(FontSizeProperty, value);

                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(SelectableListViewItem), FontAttributes.None, BindingMode.OneWay, null, null, null, null);
        public FontAttributes FontAttributes {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set {
                if (FontAttributes == value)
                    return;
                SetValue(FontAttributesProperty, value);

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Selecting paints SelectedColor and FillTextColor. Unselecting falls back to StateColor
        /// and FillTextColor if SpecialState is set, or to white and NormalTextColor if not.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create("IsSelected", typeof(bool), typeof(SelectableListViewItem), default(bool), BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue) {
            var button = (SelectableListViewItem)bindable;
            if ((bool)newValue) {
                button._contianer.Color = button.SelectedColor;
                button._label.TextColor = button.FillTextColor;
            } else {
                if (button.SpecialState) {
                    button._contianer.Color = button.StateColor;
                    button._label.TextColor = button.FillTextColor;
                } else {
                    button._contianer.Color = Color.White;
                    button._label.TextColor = button.NormalTextColor;
                }
            }
        }, null, null);

        public bool IsSelected {
            get { return (bool)GetValue(IsSelectedProperty); }
            set {
                if (IsSelected == value)
                    return;
                SetValue(IsSelectedProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The mark's size is taken once, when Marked turns true, as a third of the current Width.
        /// A 90-unit-wide item gives a 30 by 30 mark. Turning it off removes the image from the
        /// grid's children.
        /// </summary>
        public static readonly BindableProperty MarkedProperty = BindableProperty.Create("Marked", typeof(bool), typeof(SelectableListViewItem), default(bool), BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue) {
            var view = (SelectableListViewItem)bindable;
            if ((bool)newValue) {
                view._markImage.WidthRequest = view._markImage.HeightRequest = view.Width / 3;
                view.Children.Add(view._markImage);
            } else {
                view.Children.Remove(view._markImage);
            }
        }, null, null);

        public bool Marked {
            get { return (bool)GetValue(MarkedProperty); }
            set {
                if (Marked == value)
                    return;
                SetValue(MarkedProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A selected item keeps its selection colors, so the change is only painted while
        /// unselected. The IsSelected callback reads SpecialState again when selection ends.
        /// </summary>
        public static readonly BindableProperty SpecialStateProperty = BindableProperty.Create("SpecialState", typeof(bool), typeof(SelectableListViewItem), default(bool), BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue) {
            var view = (SelectableListViewItem)bindable;
            var specialState = (bool)newValue;
            if (view.IsSelected)
                return;

            if (!specialState) {
                view._contianer.Color = Color.White;
                view._label.TextColor = view.NormalTextColor;
            } else {
                view._contianer.Color = view.StateColor;
                view._label.TextColor = view.FillTextColor;
            }
        }, null, null);

        public bool SpecialState {
            get { return (bool)GetValue(SpecialStateProperty); }
            set {
                if (SpecialState == value)
                    return;
                SetValue(SpecialStateProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no change callback; its value is read only when IsSelected or SpecialState changes.
        /// </summary>
        public static readonly BindableProperty StateColorProperty = BindableProperty.Create("StateColor", typeof(Color), typeof(SelectableListViewItem), Color.FromRgb(99, 222, 110), BindingMode.OneWay, null, null, null, null);
        public Color StateColor {
            get { return (Color)GetValue(StateColorProperty); }
            set {
                if (StateColor == value)
                    return;
                SetValue(StateColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The string is converted implicitly to an ImageSource for the mark image.
        /// </summary>
        public static readonly BindableProperty MarkImageSourceProperty = BindableProperty.Create("MarkImageSource", typeof(string), typeof(SelectableListViewItem), null, BindingMode.OneWay, null, delegate (BindableObject bindable, object oldValue, object newValue) {
            var view = bindable as SelectableListViewItem;
            view._markImage.Source = (string)newValue;
        }, null, null);
        public string MarkImageSource {
            get { return (string)GetValue(MarkImageSourceProperty); }
            set {
                if (string.Equals(MarkImageSource, value, StringComparison.Ordinal))
                    return;
                SetValue(MarkImageSourceProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Built once in the constructor and reused; the property callbacks write to them directly.
        /// </summary>
        ShapeView _contianer;
        Label _label;
        CachedImage _markImage;

        /// <summary>
        /// The container starts as a white circle, matching the ShapeType default, so the ShapeType
        /// callback runs only when another shape is set.
        /// </summary>
        public SelectableListViewItem() {
            _contianer = new ShapeView {
                ShapeType = ShapeType.Circle,
                Color = Color.White,
            };

            _label = new Label {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            _markImage = new CachedImage {
                WidthRequest = 10,
                HeightRequest = 10,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
            };

            // Each binding uses this item as its source, so setting Text, FontSize or
            // FontAttributes on the item updates the label.
            _label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay, null, null, null, this));
            _label.SetBinding(Label.FontSizeProperty, new Binding("FontSize", BindingMode.OneWay, null, null, null, this));
            _label.SetBinding(Label.FontAttributesProperty, new Binding("FontAttributes", BindingMode.OneWay, null, null, null, this));


            _contianer.Content = _label;

            // The container is the only child at first. The mark image is added later as a second
            // child in the same cell, aligned to the bottom-right corner over the shape.
            Children.Add(_contianer);
        }
    }
}
