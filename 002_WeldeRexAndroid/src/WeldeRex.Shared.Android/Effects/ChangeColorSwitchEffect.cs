/*
 * Recolours a native SwitchCompat once, when the shared switch effect is attached. Colours come
 * from attached properties on ChangeColorEffect. The track gets a two-state tint list. The thumb
 * is either tinted white, tinted with a hex colour, or replaced by a named drawable. OnDetached
 * restores nothing.
 */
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
                Color trueColor = ChangeColorEffect.GetTrueColor(Element);
                Color falseColor = ChangeColorEffect.GetFalseColor(Element);
                string thumbBackground = ChangeColorEffect.GetThumbBackground(Element);
                var switchControl = (Control as SwitchCompat);
                // Android uses the first state set that matches. The checked state therefore maps
                // to trueColor, and the empty set catches every other state with falseColor, so
                // the order of the two sets matters.
                switchControl.TrackTintList = new global::Android.Content.Res.ColorStateList(new int[][] {
                    new int[] { global::Android.Resource.Attribute.StateChecked },
                    new int[] { } },
                    new int[] {trueColor.ToAndroid(),falseColor.ToAndroid()}
                    );

                // A null value applies a white Multiply filter, which leaves the thumb's own
                // colours unchanged. A value starting with "#" is parsed by Color.FromHex, so
                // "#FF0000" tints it red. Anything else is treated as a drawable resource name and
                // looked up through ResourceManager.
                if (thumbBackground == null)
                {
                    switchControl.ThumbDrawable.SetColorFilter(global::Android.Graphics.Color.White, global::Android.Graphics.PorterDuff.Mode.Multiply);
                }
                else if (thumbBackground.StartsWith("#"))
                {
                    switchControl.ThumbDrawable.SetColorFilter(Color.FromHex(thumbBackground).ToAndroid(), global::Android.Graphics.PorterDuff.Mode.Multiply);
                }
                else
                {
                    switchControl.ThumbDrawable = global::Android.App.Application.Context.GetDrawable(ResourceManager.GetDrawableByName(thumbBackground));
                }
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
