// Stand-in for Android.Graphics (+ .Drawables) of Mono.Android: colours, paint, paths, a canvas that paints into a bitmap
// (and notes what it drew), bitmaps that scale and compress to real PNG files, and the drawables views carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Android.Graphics
{
    public partial struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public Color(byte r, byte g, byte b, byte a) : this(a << 24 | r << 16 | g << 8 | b) { }

        internal int ToArgb { get; }
        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Aqua => new Color(unchecked((int)0xFF00FFFF));

        public static implicit operator int(Color c) => c.ToArgb;
        public override string ToString() => A == 255 ? $"#{ToArgb & 0xFFFFFF:X6}" : $"#{ToArgb:X8}";
    }

    [Flags]
    public enum PaintFlags { AntiAlias = 1, UnderlineText = 8, StrikeThruText = 16 }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Src = 1, Multiply = 13 }
    }

    public partial class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; } = new Color(unchecked((int)0xFF000000));
        public float TextSize { get; set; } = 12;
        internal Style PaintStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => PaintStyle = style;

        // Width in pixels of the text on one line: full-width (CJK) characters take the text size, others a little over half.
        public float MeasureText(string text) => (text ?? "").Sum(c => c >= 0x2E80 ? TextSize : 0.55f * TextSize);

        // Recommended line spacing for the text size.
        public float FontSpacing => 1.17f * TextSize;

        public sealed partial class Style : Java.Lang.Object
        {
            Style() { }
            public static Style Fill { get; } = new Style();
            public static Style Stroke { get; } = new Style();
        }
    }

    public partial class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    public partial class Path : Java.Lang.Object
    {
        internal readonly List<RectF> Rects = new List<RectF>();

        /// <summary>
        /// Keeps only the rectangle: the radii and the direction are ignored, so paths paint square
        /// corners where Android rounds them.
        /// </summary>
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir) => Rects.Add(rect);

        public sealed partial class Direction : Java.Lang.Object
        {
            Direction() { }
            public static Direction Cw { get; } = new Direction();
            public static Direction Ccw { get; } = new Direction();
        }
    }

    public partial class Matrix : Java.Lang.Object
    {
        internal float ScaleX = 1, ScaleY = 1;

        public bool PostScale(float sx, float sy)
        {
            ScaleX *= sx;
            ScaleY *= sy;
            return true;
        }
    }

    // Paints into its bitmap (if any) at the current offset, and notes each drawing call for the device.
    public partial class Canvas : Java.Lang.Object
    {
        readonly Bitmap _bitmap;
        internal readonly List<string> Drawn = new List<string>();
        internal int OffsetX, OffsetY;

        public Canvas(Bitmap bitmap) : this(bitmap.Width, bitmap.Height) { _bitmap = bitmap; }
        internal Canvas(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        public void DrawPath(Path path, Paint paint)
        {
            var stroke = paint.PaintStyle == Paint.Style.Stroke;
            if (paint.Color.A > 0) Drawn.Add(stroke ? $"outline {paint.Color} {paint.StrokeWidth}px" : $"fill {paint.Color}");
            foreach (var r in path.Rects)
            {
                var w = stroke ? Math.Max(1f, paint.StrokeWidth) / 2 : 0;
                for (var y = (int)(r.Top - w); y < r.Bottom + w; y++)
                    for (var x = (int)(r.Left - w); x < r.Right + w; x++)
                        if (!stroke || x < r.Left + w || x >= r.Right - w || y < r.Top + w || y >= r.Bottom - w) Set(x, y, paint.Color);
            }
        }

        internal void Fill(int width, int height, Color color)
        {
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++) Set(x, y, color);
        }

        void Set(int x, int y, Color color)
        {
            x += OffsetX;
            y += OffsetY;
            // Overwrites the pixel with the colour and skips only fully transparent colours, where
            // Android blends a partly transparent colour with the pixel already there.
            if (_bitmap?.Pixels != null && x >= 0 && y >= 0 && x < _bitmap.Width && y < _bitmap.Height && color.A > 0) _bitmap.Pixels[y * _bitmap.Width + x] = color;
        }
    }

    public sealed partial class Bitmap : Java.Lang.Object
    {
        internal int[] Pixels;

        Bitmap(int width, int height)
        {
            // Throws a Java.Lang.Exception carrying the message, not the IllegalArgumentException
            // Android's createBitmap throws.
            if (width <= 0 || height <= 0) throw new Java.Lang.Exception("IllegalArgumentException: width and height must be > 0");
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // A nearest-neighbour copy that uses only the matrix's scale and ignores filter, where
            // Android smooths when filter is true: width 10 at ScaleX 1.5 gives 15 columns, and
            // column 7 reads source column x + 4, since 7 / 1.5 = 4.67.
            var result = new Bitmap((int)Math.Ceiling(width * m.ScaleX), (int)Math.Ceiling(height * m.ScaleY));
            for (var j = 0; j < result.Height; j++)
                for (var i = 0; i < result.Width; i++)
                    result.Pixels[j * result.Width + i] = source.Pixels[(y + Math.Min(height - 1, (int)(j / m.ScaleY))) * source.Width + x + Math.Min(width - 1, (int)(i / m.ScaleX))];
            return result;
        }

        /// <summary>
        /// Always writes a PNG and ignores both the format and the quality passed.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var raw = new MemoryStream();
            foreach (var row in Enumerable.Range(0, Height))
            {
                raw.WriteByte(0);
                foreach (var p in Pixels.Skip(row * Width).Take(Width)) raw.Write(new[] { (byte)(p >> 16), (byte)(p >> 8), (byte)p, (byte)(p >> 24) });
            }
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(stream, "IHDR", BigEndian(Width).Concat(BigEndian(Height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(stream, "IDAT", data.ToArray());
            Chunk(stream, "IEND", new byte[0]);
            return true;
        }

        /// <summary>
        /// Drops the pixels, after which Set silently skips drawing into this bitmap, where Android
        /// raises an error for a recycled bitmap.
        /// </summary>
        public void Recycle() => Pixels = null;

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }

        public sealed partial class Config : Java.Lang.Object
        {
            Config() { }
            public static Config Argb8888 { get; } = new Config();
        }

        public sealed partial class CompressFormat : Java.Lang.Object
        {
            CompressFormat() { }
            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        internal (Color Color, PorterDuff.Mode Mode)? ColorFilter;

        /// <summary>
        /// Only stores the filter: none of the Draw methods here apply it, while Android tints what
        /// the drawable draws.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = (color, mode);

        internal virtual void Draw(Canvas canvas, int width, int height) { }
    }

    public partial class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
        internal override void Draw(Canvas canvas, int width, int height) => canvas.Fill(width, height, Color);
    }

    public partial class GradientDrawable : Drawable
    {
        internal Color Color, StrokeColor;
        internal int StrokeWidth;

        public void SetColor(int argb) => Color = new Color(argb);

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = new Color(color);
        }

        internal override void Draw(Canvas canvas, int width, int height)
        {
            canvas.Fill(width, height, Color);
            if (StrokeWidth <= 0) return;
            var path = new Path();
            path.AddRoundRect(new RectF(0, 0, width, height), 0, 0, Path.Direction.Cw);
            var paint = new Paint { StrokeWidth = StrokeWidth, Color = StrokeColor };
            paint.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(path, paint);
        }
    }

    // A drawable resource of the app (Resources/drawable/NAME.png).
    public partial class BitmapDrawable : Drawable
    {
        internal BitmapDrawable(string name) { Name = name; }
        internal string Name { get; }
    }
}
