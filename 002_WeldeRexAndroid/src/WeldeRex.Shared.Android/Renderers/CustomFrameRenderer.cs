/*
 * Frame renderer that draws an extra rounded outline over the normal frame on every Draw call. The
 * outline uses the Frame's OutlineColor, or aqua when no element is attached.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FrameRenderer = Xamarin.Forms.Platform.Android.FrameRenderer;

namespace WeldeRex.Shared.Android.Renderers
{
    public class CustomFrameRenderer : FrameRenderer
    {
        private Xamarin.Forms.Frame _frame;

        public CustomFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            // The element is kept so Draw can read its outline colour. It becomes null when the
            // renderer is detached.
            _frame = e.NewElement;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            // Drawing after base.Draw puts the outline on top. The rectangle spans the whole
            // canvas with a 5 dp corner radius.
            DrawOutline(canvas, canvas.Width, canvas.Height, 5f);
        }

        private void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            using (paint)
            using (Path path = new Path())
            using (Path.Direction direction = Path.Direction.Cw)
            using (Paint.Style style = Paint.Style.Stroke)
            using (RectF rect = new RectF(0, 0, width, height))
            {
                // Converts dp to pixels, e.g. 5 dp at density 3.0 becomes 15 px. Both radii are
                // equal, so the corners are circular.
                float horizCornerRadius = (float)Context.ToPixels(cornerRadius);
                float vertCornerRadius = (float)Context.ToPixels(cornerRadius);

                path.AddRoundRect(rect, horizCornerRadius, vertCornerRadius, direction);

                // StrokeWidth is 3 pixels, not dp, and the stroke is centred on the edge, so half
                // of it lies beyond the canvas bounds.
                paint.StrokeWidth = 3;
                paint.SetStyle(style);
                paint.Color = _frame == null ? global::Android.Graphics.Color.Aqua : _frame.OutlineColor.ToAndroid();
                canvas.DrawPath(path, paint);
            }
        }
    }
}
