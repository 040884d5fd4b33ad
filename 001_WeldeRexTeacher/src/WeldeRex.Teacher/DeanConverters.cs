using System;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    // A teacher's unread count in the dean's overview: blank when there is none.
    public class DisplayNewsCountConverter : IValueConverter
    {
        /// <summary>
        /// Non-int values, zero and negative counts all give an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int n && n > 0 ? n.ToString() : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    // IsRead → an unread title is bold.
    public class BoolToBoldConverter : IValueConverter
    {
        /// <summary>
        /// Anything but true, null included, counts as unread and is shown bold.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool read && read ? FontAttributes.None : FontAttributes.Bold;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    // True when (value > 0) equals the parameter: a stored message (Id > 0) or a class request (Id 0).
    public class IntToBoolWithBoolParameterConverter : IValueConverter
    {
        /// <summary>
        /// A null value gives false whatever the parameter. Example: value 5 with "True" gives
        /// true, and value 0 with "False" gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && System.Convert.ToInt32(value) > 0 == System.Convert.ToBoolean(parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
