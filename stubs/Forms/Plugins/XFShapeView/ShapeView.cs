// Stands in for XFShapeView: ShapeView, a ContentView drawn as a shape (ShapeType, fill Color, BorderWidth, CornerRadius).
using Xamarin.Forms;

namespace XFShapeView
{
    public enum ShapeType { Box, Circle }

    public partial class ShapeView : ContentView
    {
        /// <summary>
        /// Nothing in this stub draws from these values, while the library's renderers paint the
        /// shape with them.
        /// </summary>
        public static readonly BindableProperty ShapeTypeProperty = BindableProperty.Create(nameof(ShapeType), typeof(ShapeType), typeof(ShapeView), ShapeType.Box);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShapeView), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(float), typeof(ShapeView), 0f);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(ShapeView), 0f);

        public ShapeType ShapeType { get => (ShapeType)GetValue(ShapeTypeProperty); set => SetValue(ShapeTypeProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
