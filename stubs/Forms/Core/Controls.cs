// Stand-in for Xamarin.Forms views: Label/Span, Image/ImageSource, Button, Entry/Editor, Switch, CheckBox, indicators, WebView, shapes, MenuItem.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    static class Bp
    {
        public static BindableProperty Create<TOwner, T>(string name, T def = default, BindingMode mode = BindingMode.OneWay, bool measure = false,
            BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), def, mode, propertyChanged: measure
                ? (b, o, n) => { ((VisualElement)b).InvalidateMeasureInternal(); changed?.Invoke(b, o, n); } : changed);
    }

    public partial class VisualElement
    {
        internal void InvalidateMeasureInternal() => InvalidateMeasure();
    }

    [ContentProperty("Text")]
    public partial class Label : View
    {
        public static readonly BindableProperty TextProperty = Bp.Create<Label, string>(nameof(Text), null, measure: true);
        public static readonly BindableProperty FormattedTextProperty = Bp.Create<Label, FormattedString>(nameof(FormattedText), null, measure: true, changed: (b, o, n) =>
        {
            if (o is FormattedString of) { of.Parent = null; of.PropertyChanged -= ((Label)b).OnFormattedChanged; }
            if (n is FormattedString nf) { nf.Parent = (Label)b; nf.PropertyChanged += ((Label)b).OnFormattedChanged; }
        });
        public static readonly BindableProperty TextColorProperty = Bp.Create<Label, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Label), -1d,
            propertyChanged: (b, o, n) => ((Label)b).InvalidateMeasure(), defaultValueCreator: b => Device.GetNamedSize(NamedSize.Default, typeof(Label)));
        public static readonly BindableProperty FontAttributesProperty = Bp.Create<Label, FontAttributes>(nameof(FontAttributes), FontAttributes.None, measure: true);
        public static readonly BindableProperty FontFamilyProperty = Bp.Create<Label, string>(nameof(FontFamily), null, measure: true);
        public static readonly BindableProperty FontProperty = BindableProperty.Create(nameof(Font), typeof(Font), typeof(Label), default(Font), propertyChanged: (b, o, n) =>
        {
            var f = (Font)n; var l = (Label)b;
            l.FontSize = f.UseNamedSize ? Device.GetNamedSize(f.NamedSize, typeof(Label)) : f.FontSize;
            l.FontAttributes = f.FontAttributes;
            if (f.FontFamily != null) l.FontFamily = f.FontFamily;
        });
        public static readonly BindableProperty LineBreakModeProperty = Bp.Create<Label, LineBreakMode>(nameof(LineBreakMode), LineBreakMode.WordWrap, measure: true);
        public static readonly BindableProperty MaxLinesProperty = Bp.Create<Label, int>(nameof(MaxLines), -1, measure: true);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = Bp.Create<Label, TextAlignment>(nameof(HorizontalTextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = Bp.Create<Label, TextAlignment>(nameof(VerticalTextAlignment), TextAlignment.Start);
        public static readonly BindableProperty TextDecorationsProperty = Bp.Create<Label, TextDecorations>(nameof(TextDecorations), TextDecorations.None);
        public static readonly BindableProperty PaddingProperty = Bp.Create<Label, Thickness>(nameof(Padding), default, measure: true);

        void OnFormattedChanged(object s, System.ComponentModel.PropertyChangedEventArgs e) => OnPropertyChanged(nameof(FormattedText));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

        /// <summary>
        /// Size comes from the TextSize estimate, not from the platform renderer that measures
        /// labels in Xamarin.Forms. When MaxLines is above zero the height is capped at FontSize ×
        /// 1.3 per line, so FontSize 14 with MaxLines 2 caps it at ceil(36.4) = 37 before Padding
        /// is added.
        /// </summary>
        internal override Size ContentSize(double w, double h)
        {
            var s = TextSize(FormattedText?.ToString() ?? Text, FontSize, w);
            if (MaxLines > 0) s.Height = Math.Min(s.Height, Math.Ceiling(FontSize * 1.3 * MaxLines));
            return new Size(s.Width + Padding.HorizontalThickness, s.Height + Padding.VerticalThickness);
        }
    }

    [ContentProperty("Spans")]
    public partial class FormattedString : Element
    {
        public FormattedString()
        {
            var spans = new ObservableCollection<Span>();
            spans.CollectionChanged += (s, e) =>
            {
                // Only added spans are handled: removed spans keep this FormattedString as Parent
                // and stay subscribed. Xamarin.Forms clears the parent and unhooks the handlers of
                // old items.
                if (e.NewItems != null) foreach (Span x in e.NewItems) { x.Parent = this; x.PropertyChanged += (a, b) => OnPropertyChanged(nameof(Spans)); }
                OnPropertyChanged(nameof(Spans));
            };
            Spans = spans;
        }
        public IList<Span> Spans { get; }
        public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
        public static explicit operator string(FormattedString formatted) => formatted.ToString();
        public override string ToString() => string.Concat(System.Linq.Enumerable.Select(Spans, s => s.Text));
        protected override void OnBindingContextChanged()
        {
            foreach (var s in Spans) SetInheritedBindingContext(s, BindingContext);
            base.OnBindingContextChanged();
        }
    }

    [ContentProperty("Text")]
    public partial class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span), "");
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Span), Color.Default);
        public static readonly BindableProperty TextDecorationsProperty = BindableProperty.Create(nameof(TextDecorations), typeof(TextDecorations), typeof(Span), TextDecorations.None);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
    }

    [TypeConverter(typeof(ImageSourceConverter))]
    public abstract partial class ImageSource : Element
    {
        public virtual bool IsEmpty => false;
        public event EventHandler SourceChanged;
        protected void OnSourceChanged() => SourceChanged?.Invoke(this, EventArgs.Empty);
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        /// <summary>
        /// The factory runs synchronously when Stream is invoked, and the cancellation token is
        /// ignored; Xamarin.Forms wraps the factory in Task.Run with that token.
        /// </summary>
        public static ImageSource FromStream(Func<Stream> stream) => new StreamImageSource { Stream = t => Task.FromResult(stream()) };
        /// <summary>
        /// When no assembly is given, GetCallingAssembly is called inside the delegate, so it
        /// resolves against the code that invokes Stream. Xamarin.Forms instead captures the
        /// assembly of the caller of FromResource.
        /// </summary>
        public static ImageSource FromResource(string resource, System.Reflection.Assembly sourceAssembly = null) => new StreamImageSource
        {
            Resource = resource,
            Stream = t => Task.FromResult((sourceAssembly ?? System.Reflection.Assembly.GetCallingAssembly()).GetManifestResourceStream(resource))
        };
        public static ImageSource FromResource(string resource, Type resolvingType) => FromResource(resource, resolvingType.Assembly);
        /// <summary>
        /// Only http and https URIs become a UriImageSource here, whereas Xamarin.Forms turns any
        /// absolute URI whose scheme is not file into one; in both, other strings become a
        /// FileImageSource.
        /// </summary>
        public static implicit operator ImageSource(string source)
            => source == null ? null : Uri.TryCreate(source, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https") ? FromUri(u) : FromFile(source);
        public static implicit operator ImageSource(Uri uri) => uri == null ? null : FromUri(uri);
    }

    public sealed partial class FileImageSource : ImageSource
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(nameof(File), typeof(string), typeof(FileImageSource), null,
            propertyChanged: (b, o, n) => ((FileImageSource)b).OnSourceChanged());
        public string File { get => (string)GetValue(FileProperty); set => SetValue(FileProperty, value); }
        public override bool IsEmpty => string.IsNullOrEmpty(File);
        public static implicit operator FileImageSource(string file) => (FileImageSource)FromFile(file);
        public static implicit operator string(FileImageSource file) => file?.File;
        public override string ToString() => File;
    }

    public sealed partial class UriImageSource : ImageSource
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(Uri), typeof(UriImageSource), null,
            propertyChanged: (b, o, n) => ((UriImageSource)b).OnSourceChanged());
        public Uri Uri { get => (Uri)GetValue(UriProperty); set => SetValue(UriProperty, value); }
        public bool CachingEnabled { get; set; } = true;
        public TimeSpan CacheValidity { get; set; } = TimeSpan.FromDays(1);
        public override bool IsEmpty => Uri == null;
        public override string ToString() => Uri?.ToString();
    }

    public partial class StreamImageSource : ImageSource
    {
        public Func<CancellationToken, Task<Stream>> Stream { get; set; }
        internal string Resource { get; set; }
        public override bool IsEmpty => Stream == null;
        public override string ToString() => Resource ?? "stream";
    }

    public partial class Image : View
    {
        /// <summary>
        /// The new source gets this Image as Parent, but the old source keeps it and SourceChanged
        /// is never subscribed, so changing File or Uri later does not remeasure. Xamarin.Forms
        /// clears the old parent and listens to SourceChanged.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image), null,
            propertyChanged: (b, o, n) => { if (n is Element e) e.Parent = (Image)b; ((Image)b).InvalidateMeasure(); });
        public static readonly BindableProperty AspectProperty = Bp.Create<Image, Aspect>(nameof(Aspect), Aspect.AspectFit);
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        /// <summary>
        /// Any non-empty source measures a fixed 40 by 40, where Xamarin.Forms takes the image's
        /// own size from the platform.
        /// </summary>
        internal override Size ContentSize(double w, double h) => Source == null || Source.IsEmpty ? Size.Zero : new Size(40, 40);
    }

    public partial class Button : View
    {
        public static readonly BindableProperty TextProperty = Bp.Create<Button, string>(nameof(Text), null, measure: true);
        public static readonly BindableProperty TextColorProperty = Bp.Create<Button, Color>(nameof(TextColor), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Button), -1d,
            defaultValueCreator: b => Device.GetNamedSize(NamedSize.Default, typeof(Button)));
        public static readonly BindableProperty CommandParameterProperty = Bp.Create<Button, object>(nameof(CommandParameter), null);
        public static readonly BindableProperty CommandProperty = Bp.Create<Button, ICommand>(nameof(Command), null);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;

        public void SendClicked()
        {
            if (!IsEnabled || !(Command?.CanExecute(CommandParameter) ?? true)) return;
            Command?.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The button is measured as the text estimate plus 32 in width and 16 in height, never
        /// under 48 tall, rather than by the platform button.
        /// </summary>
        internal override Size ContentSize(double w, double h)
        {
            var s = TextSize(Text, FontSize, double.PositiveInfinity);
            return new Size(s.Width + 32, Math.Max(48, s.Height + 16));
        }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }

    public partial class InputView : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(InputView), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputView), Keyboard.Default);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputView), null);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(InputView), Color.Default);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(InputView), -1d,
            defaultValueCreator: b => Device.GetNamedSize(NamedSize.Default, b.GetType()));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        internal override Size ContentSize(double w, double h)
        {
            var s = TextSize(string.IsNullOrEmpty(Text) ? Placeholder : Text, FontSize, double.PositiveInfinity);
            return new Size(Math.Max(s.Width, 100), Math.Max(s.Height + 16, 40));
        }
    }

    public partial class Entry : InputView
    {
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(Entry), false);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Entry), TextAlignment.Start);
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public event EventHandler Completed;

        public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
    }

    public partial class Editor : InputView
    {
        public event EventHandler Completed;
        public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
    }

    public partial class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public partial class CheckedChangedEventArgs : EventArgs
    {
        public CheckedChangedEventArgs(bool value) { Value = value; }
        public bool Value { get; }
    }

    public partial class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(Switch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
        internal override Size ContentSize(double w, double h) => new Size(52, 32);
    }

    public partial class CheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        internal override Size ContentSize(double w, double h) => new Size(32, 32);
    }

    public partial class ActivityIndicator : View
    {
        public static readonly BindableProperty IsRunningProperty = BindableProperty.Create(nameof(IsRunning), typeof(bool), typeof(ActivityIndicator), false);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ActivityIndicator), Color.Default);
        public bool IsRunning { get => (bool)GetValue(IsRunningProperty); set => SetValue(IsRunningProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        internal override Size ContentSize(double w, double h) => new Size(40, 40);
    }

    public partial class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBar), 0d,
            coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressBar), Color.Default);
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
        internal override Size ContentSize(double w, double h) => new Size(100, 4);
    }

    public partial class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue) { OldValue = oldValue; NewValue = newValue; }
        public double OldValue { get; }
        public double NewValue { get; }
    }

    public partial class Slider : View
    {
        /// <summary>
        /// Changing Minimum or Maximum here neither checks it against the other bound nor re-clamps
        /// Value. Xamarin.Forms validates that Minimum stays below Maximum and coerces Value into
        /// the new range.
        /// </summary>
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(Slider), 0d);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(Slider), 1d);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Slider), 0d, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Min(((Slider)b).Maximum, Math.Max(((Slider)b).Minimum, (double)v)),
            propertyChanged: (b, o, n) => ((Slider)b).ValueChanged?.Invoke(b, new ValueChangedEventArgs((double)o, (double)n)));
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;
        internal override Size ContentSize(double w, double h) => new Size(100, 32);
    }

    public partial class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BoxView), Color.Default);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        internal override Size ContentSize(double w, double h) => new Size(40, 40);
    }

    public partial class MenuItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuItem), null);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuItem), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(MenuItem), null);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public event EventHandler Clicked;
        public void Activate()
        {
            if (Command?.CanExecute(CommandParameter) == true) Command.Execute(CommandParameter);
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }

    [TypeConverter(typeof(WebViewSourceTypeConverter))]
    public abstract partial class WebViewSource : BindableObject
    {
        public static implicit operator WebViewSource(string url) => new UrlWebViewSource { Url = url };
        public static implicit operator WebViewSource(Uri url) => new UrlWebViewSource { Url = url?.AbsoluteUri };
    }

    public partial class WebViewSourceTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => new UrlWebViewSource { Url = value };
    }

    public partial class UrlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(nameof(Url), typeof(string), typeof(UrlWebViewSource), null);
        public string Url { get => (string)GetValue(UrlProperty); set => SetValue(UrlProperty, value); }
        public override string ToString() => Url;
    }

    public partial class HtmlWebViewSource : WebViewSource
    {
        public static readonly BindableProperty HtmlProperty = BindableProperty.Create(nameof(Html), typeof(string), typeof(HtmlWebViewSource), null);
        public string Html { get => (string)GetValue(HtmlProperty); set => SetValue(HtmlProperty, value); }
        public override string ToString() => Html;
    }

    public partial class WebView : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(WebViewSource), typeof(WebView), null);
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        internal override Size ContentSize(double w, double h) => new Size(double.IsInfinity(w) ? 300 : w, double.IsInfinity(h) ? 300 : h);
    }
}

namespace Xamarin.Forms.Shapes
{
    public abstract partial class Shape : View
    {
        public static readonly BindableProperty FillProperty = BindableProperty.Create(nameof(Fill), typeof(Brush), typeof(Shape), null);
        public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    }


    public sealed partial class Ellipse : Shape { }
}
