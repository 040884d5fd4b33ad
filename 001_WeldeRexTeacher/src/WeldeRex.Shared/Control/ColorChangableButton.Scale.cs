/*
 * Adds the bindable ScaleFactor that ColorChangableButton.TouchesBegan applies while pressed; its
 * default of 1 means no shrink unless it is set, for example to 0.9.
 */
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public partial class ColorChangableButton
    {
        // The scale the button shrinks to while pressed.
        public static readonly BindableProperty ScaleFactorProperty =
            BindableProperty.Create(nameof(ScaleFactor), typeof(double), typeof(ColorChangableButton), 1d);

        public double ScaleFactor
        {
            get => (double)GetValue(ScaleFactorProperty);
            set => SetValue(ScaleFactorProperty, value);
        }
    }
}
