/*
 * Platform contract for measuring the size of text at a given font size.
 */
using Xamarin.Forms;

namespace WeldeRex.Shared.Interface
{
    public interface ITextMeter
    {
        Size MeasureLabelTextWidth(string text, double fontSize);
    }
}
