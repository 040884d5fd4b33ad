// Stand-in for Xamarin.Forms value types: Color, Thickness, LayoutOptions, geometry, GridLength, Font, Keyboard and the enums.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Forms
{
    public partial struct Color : IEquatable<Color>
    {
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        /// <summary>
        /// Components are stored exactly as given. Xamarin.Forms clamps each one to the range 0 to
        /// 1, so a value such as 1.5 or -0.2 keeps its raw value only in this stub.
        /// </summary>
        public Color(double r, double g, double b, double a) { R = r; G = g; B = b; A = a; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        /// <summary>
        /// Xamarin.Forms marks Default with a separate mode flag, but this stub treats any negative
        /// alpha as Default. So new Color(0, 0, 0, -1) counts as Default here but not there.
        /// </summary>
        public bool IsDefault => A < 0;
        public static Color Default => new Color(-1, -1, -1, -1);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        /// <summary>
        /// A string of 3, 4, 6 or 8 hex digits is accepted, after trimming whitespace and any
        /// leading '#'. Any other length throws FormatException here, while Xamarin.Forms returns
        /// Color.Default for it.
        /// </summary>
        public static Color FromHex(string hex)
        {
            var h = hex.Trim().TrimStart('#');
            if (h.Length == 3 || h.Length == 4) { var s = ""; foreach (var c in h) s += new string(c, 2); h = s; }
            uint v = uint.Parse(h, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (h.Length == 6) v |= 0xFF000000;
            else if (h.Length != 8) throw new FormatException("Bad color " + hex);
            return FromRgba((int)(v >> 16 & 0xFF), (int)(v >> 8 & 0xFF), (int)(v & 0xFF), (int)(v >> 24));
        }
        public string ToHex() => IsDefault ? "Default" : $"#{(int)(A * 255):X2}{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
        public bool Equals(Color o) => R == o.R && G == o.G && B == o.B && A == o.A;
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// Returns the first matching name from Named, or else the #AARRGGBB hex form.
        /// Xamarin.Forms' ToString instead gives a bracketed list of the A, R, G, B, hue,
        /// saturation and luminosity values.
        /// </summary>
        public override string ToString()
        {
            foreach (var kv in Named) if (kv.Value.Equals(this)) return kv.Key;
            return ToHex();
        }
        public static readonly Color Transparent = FromRgba(255, 255, 255, 0), Black = FromRgb(0, 0, 0), White = FromRgb(255, 255, 255),
            Red = FromRgb(255, 0, 0), Green = FromRgb(0, 128, 0), Blue = FromRgb(0, 0, 255), Gray = FromRgb(128, 128, 128),
            LightGray = FromRgb(211, 211, 211), DarkGray = FromRgb(169, 169, 169), DarkBlue = FromRgb(0, 0, 139), Gainsboro = FromRgb(220, 220, 220),
            GreenYellow = FromRgb(173, 255, 47), LightGreen = FromRgb(144, 238, 144), Purple = FromRgb(128, 0, 128), Aqua = FromRgb(0, 255, 255),
            Yellow = FromRgb(255, 255, 0), Orange = FromRgb(255, 165, 0);
        internal static readonly Dictionary<string, Color> Named = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
        {
            ["Transparent"] = Transparent, ["Black"] = Black, ["White"] = White, ["Red"] = Red, ["Green"] = Green, ["Blue"] = Blue, ["Gray"] = Gray,
            ["LightGray"] = LightGray, ["DarkGray"] = DarkGray, ["DarkBlue"] = DarkBlue, ["Gainsboro"] = Gainsboro, ["GreenYellow"] = GreenYellow,
            ["LightGreen"] = LightGreen, ["Purple"] = Purple, ["Aqua"] = Aqua, ["Yellow"] = Yellow,
            ["Orange"] = Orange, ["Default"] = Default,
        };
        public static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#")) return FromHex(s);
            if (s.StartsWith("Color.")) s = s.Substring(6);
            if (Named.TryGetValue(s, out var c)) return c;
            throw new FormatException("Unknown color " + s);
        }
    }

    public partial struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double horizontal, double vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public bool IsDefault => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;
        public static implicit operator Thickness(double uniform) => new Thickness(uniform);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
        public static Thickness Parse(string s)
        {
            var p = Array.ConvertAll(s.Split(','), x => double.Parse(x.Trim(), CultureInfo.InvariantCulture));
            return p.Length switch
            {
                1 => new Thickness(p[0]), 2 => new Thickness(p[0], p[1]), 4 => new Thickness(p[0], p[1], p[2], p[3]),
                _ => throw new FormatException("Bad thickness " + s)
            };
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public partial struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false), Center = new LayoutOptions(LayoutAlignment.Center, false),
            End = new LayoutOptions(LayoutAlignment.End, false), Fill = new LayoutOptions(LayoutAlignment.Fill, false),
            StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true), CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true),
            EndAndExpand = new LayoutOptions(LayoutAlignment.End, true), FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
        public static LayoutOptions Parse(string s)
        {
            var f = typeof(LayoutOptions).GetField(s.Trim().Replace("LayoutOptions.", ""));
            if (f == null) throw new FormatException("Bad LayoutOptions " + s);
            return (LayoutOptions)f.GetValue(null);
        }
    }

    public partial struct Point : IEquatable<Point>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point(double x, double y) { X = x; Y = y; }
        public Point(Size sz) { X = sz.Width; Y = sz.Height; }
        public static Point Zero => new Point();
        public double Distance(Point other) => Math.Sqrt(Math.Pow(X - other.X, 2) + Math.Pow(Y - other.Y, 2));
        public bool Equals(Point o) => X == o.X && Y == o.Y;
        public override bool Equals(object obj) => obj is Point p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public static bool operator ==(Point a, Point b) => a.Equals(b);
        public static bool operator !=(Point a, Point b) => !a.Equals(b);
        public override string ToString() => $"{{X={X} Y={Y}}}";
    }

    public partial struct Size : IEquatable<Size>
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public Size(double width, double height) { Width = width; Height = height; }
        public static readonly Size Zero = new Size();
        public bool IsZero => Width == 0 && Height == 0;
        public static Size operator +(Size a, Size b) => new Size(a.Width + b.Width, a.Height + b.Height);
        public static Size operator -(Size a, Size b) => new Size(a.Width - b.Width, a.Height - b.Height);
        public bool Equals(Size o) => Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Size s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(Width, Height);
        public static bool operator ==(Size a, Size b) => a.Equals(b);
        public static bool operator !=(Size a, Size b) => !a.Equals(b);
        public override string ToString() => $"{{Width={Width} Height={Height}}}";
    }

    public partial struct SizeRequest
    {
        public Size Request { get; set; }
        public Size Minimum { get; set; }
        public SizeRequest(Size request, Size minimum) { Request = request; Minimum = minimum; }
        public SizeRequest(Size request) : this(request, request) { }
        public override string ToString() => $"{{Request={Request} Minimum={Minimum}}}";
    }

    public partial struct Rectangle : IEquatable<Rectangle>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rectangle(Point loc, Size sz) : this(loc.X, loc.Y, sz.Width, sz.Height) { }
        public static Rectangle Zero => new Rectangle();
        public double Left { get => X; set => X = value; }
        public double Top { get => Y; set => Y = value; }
        public double Right => X + Width;
        public double Bottom => Y + Height;
        public Point Center => new Point(X + Width / 2, Y + Height / 2);
        public Point Location { get => new Point(X, Y); set { X = value.X; Y = value.Y; } }
        public Size Size { get => new Size(Width, Height); set { Width = value.Width; Height = value.Height; } }
        public Rectangle Offset(double dx, double dy) => new Rectangle(X + dx, Y + dy, Width, Height);
        public bool Equals(Rectangle o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public static bool operator ==(Rectangle a, Rectangle b) => a.Equals(b);
        public static bool operator !=(Rectangle a, Rectangle b) => !a.Equals(b);
        public override string ToString() => $"{{X={X} Y={Y} Width={Width} Height={Height}}}";
        public static Rectangle Parse(string s)
        {
            var p = Array.ConvertAll(s.Split(','), x => x.Trim() == "AutoSize" ? -1 : double.Parse(x.Trim(), CultureInfo.InvariantCulture));
            if (p.Length == 2) return new Rectangle(p[0], p[1], -1, -1);
            if (p.Length != 4) throw new FormatException("Bad rectangle " + s);
            return new Rectangle(p[0], p[1], p[2], p[3]);
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public partial struct GridLength : IEquatable<GridLength>
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        /// <summary>
        /// Negative or NaN values are accepted without a check in this stub, unlike Xamarin.Forms,
        /// which throws ArgumentException for them.
        /// </summary>
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto), Star = new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double v) => new GridLength(v);
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? Value + "*" : Value.ToString(CultureInfo.InvariantCulture);
        public static GridLength Parse(string s)
        {
            s = s.Trim();
            if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return Auto;
            if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }
    public enum DependencyFetchTarget { GlobalInstance, NewInstance }
    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = -1 }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }

    public partial struct Font
    {
        public string FontFamily { get; private set; }
        public double FontSize { get; private set; }
        public NamedSize NamedSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }
        public bool UseNamedSize => FontSize <= 0;
        public bool IsDefault => FontSize == 0 && NamedSize == NamedSize.Default && FontAttributes == FontAttributes.None && FontFamily == null;
        public static Font Default => default;
        public static Font SystemFontOfSize(double size, FontAttributes attributes = FontAttributes.None) => new Font { FontSize = size, FontAttributes = attributes };
        public static Font SystemFontOfSize(NamedSize size, FontAttributes attributes = FontAttributes.None) => new Font { NamedSize = size, FontAttributes = attributes };
        public static Font OfSize(string name, double size) => new Font { FontFamily = name, FontSize = size };
        public Font WithAttributes(FontAttributes a) { var f = this; f.FontAttributes = a; return f; }
        public Font WithSize(double size) { var f = this; f.FontSize = size; return f; }
        public static Font Parse(string s)
        {
            var f = new Font();
            foreach (var part in s.Split(','))
            {
                var p = part.Trim();
                if (Enum.TryParse(p, out FontAttributes a) && !double.TryParse(p, out _)) f.FontAttributes |= a;
                else if (double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) f.FontSize = d;
                else if (Enum.TryParse(p, out NamedSize n)) f.NamedSize = n;
                else f.FontFamily = p;
            }
            return f;
        }
        public override string ToString() => $"{FontFamily} {(UseNamedSize ? NamedSize.ToString() : FontSize.ToString())} {FontAttributes}";
    }

    public partial class Keyboard
    {
        readonly string _name;
        internal Keyboard(string name) { _name = name; }
        public KeyboardFlags Flags { get; private set; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Create(KeyboardFlags flags) => new Keyboard("Custom") { Flags = flags };
        public override string ToString() => _name;
        /// <summary>
        /// Only the four keyboards declared as static properties here can be found. Names such as
        /// Email, Url, Chat or Plain, which Xamarin.Forms' Keyboard offers, throw FormatException
        /// in this stub.
        /// </summary>
        public static Keyboard Parse(string s)
        {
            var p = typeof(Keyboard).GetProperty(s.Trim().Replace("Keyboard.", ""));
            if (p == null || p.PropertyType != typeof(Keyboard)) throw new FormatException("Bad keyboard " + s);
            return (Keyboard)p.GetValue(null);
        }
    }
}
