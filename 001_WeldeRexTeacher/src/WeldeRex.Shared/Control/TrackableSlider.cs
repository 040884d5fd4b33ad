/*
 * Extends the slider with two bindable colour properties and an event that carries a double. The
 * class never raises StopTrackingTouch itself: it fires only when outside code calls
 * RaiseStopTracking. The colour properties only store values for whatever reads them.
 */
using System;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class TrackableSlider : Slider
    {
        public event EventHandler<double> StopTrackingTouch;

        public static readonly BindableProperty BarColorProperty = BindableProperty.Create("BarColor", typeof(Color), typeof(TrackableSlider), Color.Default, BindingMode.TwoWay);
        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set
            {
                if (BarColor == value) return;
                SetValue(BarColorProperty, value);
                OnPropertyChanged();
            }
        }
        public static readonly BindableProperty ThumbColorProperty = BindableProperty.Create("ThumbColor", typeof(Color), typeof(TrackableSlider), Color.Default, BindingMode.TwoWay);
        public Color ThumbColor
        {
            get => (Color)GetValue(ThumbColorProperty);
            set
            {
                if (ThumbColor == value) return;
                SetValue(ThumbColorProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached. The progress argument is passed through
        /// unchanged and is not read from Value.
        /// </summary>
        public void RaiseStopTracking(double progress)
        {
            StopTrackingTouch?.Invoke(this, progress);
        }
    }
}
