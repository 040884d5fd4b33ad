/*
 * Draws the shared NoBorderEntry control on Android without its border. The renderer is registered
 * through ExportRenderer. It gives the native text field a transparent background drawable with a
 * zero-width transparent stroke, which hides the default underline, and turns off the keyboard's
 * full-screen extract editing.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views.InputMethods;
using WeldeRex.Teacher.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(WeldeRex.Teacher.NoBorderEntry), typeof(NoBorderEntryRenderer))]
namespace WeldeRex.Teacher.Droid
{
    public class NoBorderEntryRenderer : EntryRenderer
    {
        public NoBorderEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Styling is applied only once the native view exists.
            if (Control != null)
            {
                GradientDrawable background = new GradientDrawable();
                background.SetColor((int) Color.Transparent);
                background.SetStroke(0, Color.Transparent);
                Control.SetBackgroundDrawable(background);
                // The ImeFlags value is cast to ImeAction so that it can be assigned to
                // ImeOptions.
                Control.ImeOptions = (ImeAction) ImeFlags.NoExtractUi;
            }
        }

    }
}
