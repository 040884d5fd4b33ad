using Android.App;
using Android.Content.PM;
using WeldeRex.Shared.Android;
using WeldeRex.Shared.Interface;
using Xamarin.Forms;
using Paint = Android.Graphics.Paint;

[assembly: Dependency(typeof(ScreenOrientationManager))]
[assembly: Dependency(typeof(TextMeter))]

namespace WeldeRex.Shared.Android
{
    public class ScreenOrientationManager : IScreenOrientationManager
    {
        public void ForcePortrait()
        {
            // Forms.Context may not be an Activity; then no orientation is requested and no error
            // is raised.
            if (Forms.Context is Activity activity)
                activity.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }

    // A single-line text measured by the platform's paint; paint sizes scale with the text size, so dp in gives dp out.
    public class TextMeter : ITextMeter
    {
        public Size MeasureLabelTextWidth(string text, double fontSize)
        {
            var paint = new Paint { TextSize = (float)fontSize };
            // The height is the paint's line spacing, which includes leading, not only the glyph
            // extent.
            return new Size(paint.MeasureText(text), paint.FontSpacing);
        }
    }
}
