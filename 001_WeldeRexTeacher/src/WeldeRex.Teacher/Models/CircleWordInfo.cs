/*
 * Holds a point X, Y, an attached object, result text and an int selection flag.
 */
namespace WeldeRex.Teacher
{
    public class CircleWordInfo
    {
        public double X { get; set; }
        public double Y { get; set; }
        public object MyObject { get; set; }
        public string Result { get; set; }
        public int IsSelected { get; set; }
    }
}
