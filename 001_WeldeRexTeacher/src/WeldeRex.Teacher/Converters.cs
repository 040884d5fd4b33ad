/*
 * Binding converters that turn a bool or a number into a true/false visibility value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class VisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool counts as false.
            var visible = value is bool b && b;
            // A parameter that converts to false inverts the result; for example,
            // ConverterParameter "False" turns true into false.
            return parameter != null && !System.Convert.ToBoolean(parameter) ? !visible : visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back conversion applies the same mapping, so an inverted binding round-trips.
            return Convert(value, targetType, parameter, culture);
        }
    }

    public class IntToVisiblityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only values above zero give true: 3 gives true, while 0, negatives and null give
            // false.
            return value != null && System.Convert.ToInt32(value) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
