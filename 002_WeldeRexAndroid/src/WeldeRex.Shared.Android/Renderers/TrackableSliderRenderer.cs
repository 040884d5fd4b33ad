/*
 * Slider renderer for TrackableSlider that tints the thumb and bar from the element's ThumbColor
 * and BarColor, and reports when a drag is released. Colour changes arrive through the element's
 * PropertyChanged event. The seek bar's StopTrackingTouch becomes a RaiseStopTracking call with
 * the position as a 0-to-1 fraction. Handlers move from the old element to the new one in
 * OnElementChanged and are removed in Dispose.
 */
using Android.Graphics;
using Android.Widget;
using WeldeRex.Shared.Control;
using System;
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace WeldeRex.Shared.Android.Renderers
{
    public class TrackableSliderRenderer : SliderRenderer
    {
        public TrackableSliderRenderer(Context context) : base(context)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Both handlers are detached before base.Dispose, while Control and Element can still
            // be reached.
            if (this.Control != null)
            {
                this.Control.StopTrackingTouch -= Control_StopTrackingTouch;
            }
            if (this.Element != null)
            {
                this.Element.PropertyChanged -= Element_PropertyChanged;
            }
            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Slider> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= Element_PropertyChanged;
            }
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += Element_PropertyChanged;
                // PropertyChanged only reports later changes, so non-default colours are applied
                // now by calling the handler directly. Default colours leave the native tint
                // untouched.
                if (!(e.NewElement as TrackableSlider).ThumbColor.IsDefault)
                    Element_PropertyChanged(e.NewElement, new PropertyChangedEventArgs("ThumbColor"));
                if (!(e.NewElement as TrackableSlider).BarColor.IsDefault)
                    Element_PropertyChanged(e.NewElement, new PropertyChangedEventArgs("BarColor"));
            }
            if (this.Control != null)
            {
                // Removing before adding keeps exactly one subscription when OnElementChanged runs
                // again for the same control.
                this.Control.StopTrackingTouch -= Control_StopTrackingTouch;
                this.Control.StopTrackingTouch += Control_StopTrackingTouch;
            }
        }

        void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ThumbColor")
            {
                // Multiply blends the colour with the drawable's own pixels, so the result depends
                // on the original thumb colour rather than replacing it.
                Control.Thumb.SetColorFilter((this.Element as TrackableSlider).ThumbColor.ToAndroid(), PorterDuff.Mode.Multiply);
            }
            else if (e.PropertyName == "BarColor")
            {
                Control.ProgressDrawable.SetColorFilter((this.Element as TrackableSlider).BarColor.ToAndroid(), PorterDuff.Mode.Multiply);
            }
        }

        void Control_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            // Progress divided by Max gives the fraction, e.g. 250 of 1000 passes 0.25. The cast
            // to double avoids integer division, which would give 0.
            if (this.Element != null)
            {
                (this.Element as TrackableSlider).RaiseStopTracking((double)e.SeekBar.Progress / e.SeekBar.Max);
            }
        }
    }
}
