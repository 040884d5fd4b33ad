/*
 * Adds or removes underline and strikethrough on a native TextView by toggling its paint flags.
 * The choices come from the HasUnderline and HasThruline attached properties of the shared
 * LabelUnderlineEffect. They are read once on attach into two fields and reapplied whenever Text
 * or FormattedText changes. Both flags are cleared on detach.
 */
using Android.Graphics;
using Android.Widget;
using WeldeRex.Shared.Effect;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Effects
{
    public class LabelUnderlineEffectDroid : PlatformEffect
    {
        /// <summary>
        /// OnAttached overwrites both fields only when the shared effect is found. Otherwise
        /// property changes reapply these defaults: underline on, strikethrough off.
        /// </summary>
        bool _hasUnderline = true;
        private bool _hasThruline;

        protected override void OnAttached()
        {
            var effect = Element.Effects.FirstOrDefault(e => e is LabelUnderlineEffect) as LabelUnderlineEffect;
            if (effect != null)
            {
                _hasUnderline = LabelUnderlineEffect.GetHasUnderline(Element);
                _hasThruline = LabelUnderlineEffect.GetHasThruline(Element);
                SetUnderline(_hasUnderline);
                SetThruline(_hasThruline);
            }
        }

        protected override void OnDetached()
        {
            SetUnderline(false);
            SetThruline(false);
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            // Only text changes reapply the decoration. Changes to any other property leave the
            // paint flags alone.
            if (args.PropertyName == Label.TextProperty.PropertyName ||
                args.PropertyName == Label.FormattedTextProperty.PropertyName)
            {
                SetUnderline(_hasUnderline);
                SetThruline(_hasThruline);
            }
        }

        void SetUnderline(bool underlined)
        {
            try
            {
                var label = (TextView)Control;

                // Using |= sets just this bit and &= ~ clears just this bit, so every other paint
                // flag, such as anti-aliasing, keeps its value.
                if (underlined)
                {
                    label.PaintFlags |= PaintFlags.UnderlineText;
                }
                else
                {
                    label.PaintFlags &= ~PaintFlags.UnderlineText;
                }
            }
            catch (Exception ex)
            {
                // A Control that is not a TextView makes the cast throw, and the error is only
                // logged.
                System.Console.WriteLine("Cannot underline Label. Error: {0}", ex.Message);
            }
        }

        void SetThruline(bool thruline)
        {
            try
            {
                var label = (TextView)Control;

                if (thruline)
                {
                    label.PaintFlags |= PaintFlags.StrikeThruText;
                }
                else
                {
                    label.PaintFlags &= ~PaintFlags.StrikeThruText;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Cannot thruline Label. Error: {0}", ex.Message);
            }
        }
    }
}
