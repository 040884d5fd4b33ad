/*
 * Number, ShowNumber and HideIfZeroOrLess all lead into Update. Update rewrites the label text,
 * hides the label when ShowNumber is off, and hides the whole badge for non-positive numbers only
 * when HideIfZeroOrLess is on.
 */
using Xamarin.Forms;

namespace WeldeRex.Shared.Control
{
    // A red dot, with the number in it when ShowNumber; hidden for 0 or less when HideIfZeroOrLess.
    public class CircleBadge : ContentView
    {
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(int), typeof(CircleBadge), 0,
            propertyChanged: (b, o, n) => ((CircleBadge)b).Update());

        private readonly Label _label = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// These are plain fields, not bindable properties, so they cannot be bound; their setters
        /// call Update directly.
        /// </summary>
        private bool _hideIfZeroOrLess, _showNumber = true;

        public CircleBadge()
        {
            BackgroundColor = Color.Red;
            Content = _label;
            // NumberProperty's change callback does not fire for the default 0, so without this
            // call the label would start with no text.
            Update();
        }

        public int Number { get => (int)GetValue(NumberProperty); set => SetValue(NumberProperty, value); }
        public bool HideIfZeroOrLess { get => _hideIfZeroOrLess; set { _hideIfZeroOrLess = value; Update(); } }
        public bool ShowNumber { get => _showNumber; set { _showNumber = value; Update(); } }

        private void Update()
        {
            _label.Text = Number.ToString();
            _label.IsVisible = ShowNumber;
            // Example: Number -2 with HideIfZeroOrLess on hides the badge. Number 3 with
            // ShowNumber false still shows the badge, but as an empty red dot.
            IsVisible = !(HideIfZeroOrLess && Number <= 0);
        }
    }
}
