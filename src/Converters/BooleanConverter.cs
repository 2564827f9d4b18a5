using System.Globalization;

namespace ZenvoLix.Converters
{
    /// <summary>
    /// Inverts a bool, e.g. to disable a control while its view is busy.
    /// </summary>
    public class BooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
