/*
 * Editor renderer that sets the native control's background to transparent after the base renderer
 * sets it up, which replaces the default background drawable.
 */
using Xamarin.Forms;

using Color = Android.Graphics.Color;

namespace WeldeRex.Shared.Android.Renderers
{
    public class CustomEditorRenderer : Xamarin.Forms.Platform.Android.EditorRenderer
    {
        public CustomEditorRenderer(global::Android.Content.Context context) : base(context)
        {

        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            Control?.SetBackgroundColor(Color.Transparent);
        }
    }
}
