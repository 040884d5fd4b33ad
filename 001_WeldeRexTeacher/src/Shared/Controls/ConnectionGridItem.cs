using System.Collections.Generic;
using WeldeRex.Shared.Control;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class ConnectionGridItem
    {
        public string Temp { get; set; }
        public Point Position { get; set; }
        public bool IsFromResouce { get; set; }
        public View View { get; set; }
        public bool IsText { get; set; } = true;
        public string Content { get; set; } = string.Empty;
        public List<Point> ConnectTo { get; set; } = new List<Point>();

        public void Select() => Mark(Color.Red, 0.5);

        public void UnSelect() => Mark(Color.Green, (double)Image.OpacityProperty.DefaultValue);

        void Mark(Color textColor, double imageOpacity)
        {
            foreach (var child in ((Layout<View>)View).Children)
            {
                if (child is CustomLabel label)
                    label.TextColor = textColor;
                else if (child is CustomImage image)
                    image.Opacity = imageOpacity;
            }
        }
    }
}
