/*
 * Maps a bound value to a Brush, returning Brush.Transparent for a DateTime and for any other
 * value; deriving from BindableObject lets BlockedDates, a list of blockouts, be set through a
 * binding.
 */
using ZenvoLix.Models.Dto;
using System.Collections.Generic;
using System.Globalization;


namespace ZenvoLix.Converters
{
    public class SchedulerBGConverter : BindableObject, IValueConverter
    {
        public List<VacationBlockoutDto> BlockedDates
        {
            get => (List<VacationBlockoutDto>)GetValue(BlockedDatesProperty);
            set => SetValue(BlockedDatesProperty, value);
        }

        public static readonly BindableProperty BlockedDatesProperty =
            BindableProperty.Create(
                nameof(BlockedDates),
                typeof(List<VacationBlockoutDto>),
                typeof(SchedulerBGConverter),
                default(List<VacationBlockoutDto>),
                BindingMode.OneWay);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                // BlockedDates has no default list, so it must be assigned before a DateTime
                // arrives; otherwise Exists is called on null and throws.
                if (BlockedDates.Exists((d) => d.StartTime == date.Date))
                    return Brush.Transparent;
                return Brush.Transparent;
            }

            return Brush.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion runs one way only; a binding that writes back reaches this throw.
            throw new NotImplementedException();
        }
    }
}
