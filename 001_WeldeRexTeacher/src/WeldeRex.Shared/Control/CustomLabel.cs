/*
 * A Label with constructors for text, colour and size. IsUnderline is a plain property, not
 * bindable, so nothing in this class reacts when it changes.
 */
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class CustomLabel : Label
    {
        public bool IsUnderline { get; set; }

        public CustomLabel(string text)
        {
            Text = text;
        }

        public CustomLabel(string text, Color textColor, double fontSize) : this(text)
        {
            TextColor = textColor;
            FontSize = fontSize;
        }
    }
}
