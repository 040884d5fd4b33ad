using Android.Content;
using Android.Views.InputMethods;
using WeldeRex.Shared.Control;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace WeldeRex.Shared.Android.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                if (this.Element is CustomEntry)
                {
                    int drawableId = 0;
#if TEACHER_APP
                    drawableId = Resource.Drawable.card1;
#else
                    drawableId = Resource.Drawable.ic_card;
#endif

                    Control.Background = this.Resources.GetDrawable(drawableId);
                }
                Control.ImeOptions = ImeAction.Go;
            }
        }
    }
}
