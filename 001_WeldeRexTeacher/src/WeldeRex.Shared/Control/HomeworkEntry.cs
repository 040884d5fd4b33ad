/*
 * A Grid that wraps a single Entry and paints its own background with one color while the entry
 * has focus and another when it does not. The two Entry focus events drive that switch, and the
 * color setters also repaint at once when they match the current focus state. SetWidth(string)
 * sizes both the grid and the entry from the measured width of a run of "W" characters at
 * FontSize, using a text meter taken from DependencyService.
 */
using System;
using WeldeRex.Shared.Interface;
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    public class HomeworkEntry : Grid
    {
        Entry _entry;
        Color _focusedColor = Color.LightGreen;
        Color _unfocusedColor = Color.LightGray;
        double _fontSize;

        public string Text { get => _entry.Text;
            set {
                // The comparison is ordinal, so an identical string skips both the assignment and
                // the change notification.
                if (String.Equals(Text, value, StringComparison.Ordinal))
                    return;

                _entry.Text = value;
                OnPropertyChanged();
            } }
        public Color FocusColor { get => _focusedColor;
            set {
                if (_focusedColor == value)
                    return;

                _focusedColor = value;
                OnPropertyChanged();

                // Repaint only if the entry has focus now; otherwise the new color waits for the
                // next Focused event.
                if (_entry.IsFocused)
                {
                    base.BackgroundColor = _focusedColor;
                }
            }
        }
        public Color UnfocusColor { get => _unfocusedColor;
            set {
                if (_unfocusedColor == value)
                    return;

                _unfocusedColor = value;
                OnPropertyChanged();

                // Repaint only if the entry lacks focus now; otherwise the new color waits for the
                // next Unfocused event.
                if (!_entry.IsFocused)
                {
                    base.BackgroundColor = _unfocusedColor;
                }
            }
        }
        public double FontSize { get => _fontSize;
            set {
                if (_fontSize == value)
                    return;

                _fontSize = value;
                OnPropertyChanged();
            }
        }
        public Color TextColor { set => _entry.TextColor = value; }

        public HomeworkEntry()
        {
            base.ColumnSpacing = base.RowSpacing = 1.0;

            _entry = new Entry() {HorizontalOptions=LayoutOptions.Fill, Text = string.Empty, Keyboard = Keyboard.Create(KeyboardFlags.None), HorizontalTextAlignment=TextAlignment.Center};
            _entry.Focused += _entry_Focused;
            _entry.Unfocused += _entry_Unfocused;
            base.Children.Add(_entry);

            // The entry starts without focus, so the grid opens in the unfocused color.
            base.BackgroundColor = UnfocusColor;
        }

        public void SetWidth(string text)
        {
            string widthSample = "";
            // The sample length is the larger of the text length and 3. A null text gives "WWW",
            // and "12345" gives five Ws.
            for(int i = 0; widthSample.Length < (text?.Length ?? 0) || i < 3; i++)
            {
                widthSample += "W";
            }

            // An ITextMeter must be registered with DependencyService. FontSize is used only for
            // this measurement.
            double width =DependencyService.Get<ITextMeter>().MeasureLabelTextWidth(widthSample, FontSize).Width;
            base.WidthRequest = width;
            _entry.WidthRequest = width;
        }

        public void SetWidth(double lengt)
        {
            base.WidthRequest = lengt;
            _entry.WidthRequest = lengt;
        }

        public string GetTextValue(bool includeReserve = false)
        {
            return _entry.Text;
        }

        public void AddText(string text)
        {
            _entry.Text += text;
        }
        public void Clear()
        {
            _entry.Text = string.Empty;
        }
        /// <summary>
        /// Focusing or unfocusing the entry fires the matching handler below, which updates the
        /// background color.
        /// </summary>
        public void SetCheck(bool check = true)
        {
            if (check)
                _entry.Focus();
            else
                _entry.Unfocus();
        }

        void _entry_Focused(object sender, FocusEventArgs e)
        {
            base.BackgroundColor = FocusColor;
        }

        void _entry_Unfocused(object sender, FocusEventArgs e)
        {
            base.BackgroundColor = UnfocusColor;
        }
    }
}
