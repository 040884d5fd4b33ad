using AndroidX.AppCompat.Widget;
using WeldeRex.Shared.Effect;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Effects
{
    public class ChangeColorSwitchEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            var effect = Element.Effects.FirstOrDefault(e => e is WeldeRex.Shared.Effect.ChangeColorSwitchEffect) as WeldeRex.Shared.Effect.ChangeColorSwitchEffect;
            if (effect != null)
            {
                Color originalBackground = ChangeColorEffect.GetTrueColor(Element);
                Color strokeColor = ChangeColorEffect.GetFalseColor(Element);
                string thumbBackground = ChangeColorEffect.GetThumbBackground(Element);
                var labelCtrllable = (Control as SwitchCompat);
                labelCtrllable.TrackTintList = new global::Android.Content.Res.ColorStateList(new int[][] {
                    new int[] { global::Android.Resource.Attribute.StateChecked },
                    new int[] { } },
                    new int[] {originalBackground.ToAndroid(),strokeColor.ToAndroid()}
                    );

                if (thumbBackground == null)
                {
                    labelCtrllable.ThumbDrawable.SetColorFilter(global::Android.Graphics.Color.White, global::Android.Graphics.PorterDuff.Mode.Multiply);
                }
                else if (thumbBackground.StartsWith("#"))
                {
                    labelCtrllable.ThumbDrawable.SetColorFilter(Color.FromHex(thumbBackground).ToAndroid(), global::Android.Graphics.PorterDuff.Mode.Multiply);
                }
                else
                {
                    labelCtrllable.ThumbDrawable = global::Android.App.Application.Context.GetDrawable(ResourceManager.GetDrawableByName(thumbBackground));
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
