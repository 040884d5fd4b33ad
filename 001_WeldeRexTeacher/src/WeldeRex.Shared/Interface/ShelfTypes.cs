/*
 * Small shared types: back-navigation and orientation contracts, page index enums, a medal display
 * item, and a converter that shows a view for only one enum value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace WeldeRex.Shared.Interface
{
    public interface IBackToPre
    {
        void OnBack();
        void Refresh();
    }

    public interface IScreenOrientationManager
    {
        void ForcePortrait();
    }
}

namespace WeldeRex.Teacher
{
    public enum HomeworkType { }

    public enum SettingPageIndex { SystemSetting, HelpSetting, RuleSetting }

    public enum FramePageIndex { UserInformation, ChangeName, ChangePassword }

    public class MedalItem
    {
        public double MedalOpacity { get; set; }
        public string MedalImage { get; set; }
    }

    // Visible when the enum's number equals ConverterParameter.
    public class EnumVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Both sides go through Convert.ToInt32, so the parameter may be a string from XAML; for
        /// example, SettingPageIndex.RuleSetting with parameter "2" gives true. A null value gives
        /// false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && System.Convert.ToInt32(value) == System.Convert.ToInt32(parameter);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

