/*
 * Android half of an animatable-button effect. When the matching shared effect is on the element,
 * it hooks the native view's Touch event and maps raw motion actions onto the element's
 * IAnimatableTouch callbacks. Down begins the touch and Up ends it. Move is ignored, and every
 * other action, such as Cancel, is reported as a cancelled touch.
 */
using Android.Views;
using WeldeRex.Shared.Effect;
using WeldeRex.Shared.Interface;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Effects
{
    public class AnimatableButtonEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Control is null for elements without a native control, such as layouts, so the
            // container view is used instead. OnDetached picks the view the same way, so it
            // unsubscribes from the same view.
            global::Android.Views.View control = Control == null ? Container : Control;
            var animatableButtonEffect = Element.Effects.FirstOrDefault(e => e is WeldeRex.Shared.Effect.AnimatableButtonEffect) as WeldeRex.Shared.Effect.AnimatableButtonEffect;
            if (animatableButtonEffect != null && control != null)
            {
                control.Touch += View_Touch;
            }
        }

        protected override void OnDetached()
        {
            global::Android.Views.View control = Control == null ? Container : Control;
            if (control != null)
            {
                try
                {
                    control.Touch -= View_Touch;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        private void View_Touch(object sender, global::Android.Views.View.TouchEventArgs e)
        {
            var animatableTouch = this.Element as IAnimatableTouch;
            // Elements that don't implement IAnimatableTouch get no callbacks, although the touch
            // handler stays attached.
            if (animatableTouch == null) return;

            switch (e.Event.ActionMasked)
            {
                case MotionEventActions.Down:
                    animatableTouch.TouchesBegan();
                    break;
                case MotionEventActions.Up:
                    animatableTouch.TouchesEnded(this.Element);
                    break;
                case MotionEventActions.Move:
                    break;
                default:
                    animatableTouch.TouchesCancelled();
                    break;
            }
        }
    }
}
