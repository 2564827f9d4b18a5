/*
 * Colors a day IndianRed when noon of that date falls inside any blockout in BlockedDates, and
 * Transparent otherwise or when the value is not a DateTime.
 */
using ZenvoLix.Models.Dto;
using System.Collections.Generic;
using System.Globalization;

namespace ZenvoLix.Converters
{
    public class SchedulerBottomBGConverter : BindableObject, IValueConverter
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
            Brush brush = Brush.Transparent;
            if (value is DateTime date)
            {
                // Tests the date at 12:00 against the range from StartTime up to but not including
                // EndTime. For the 5th, a block from 08:00 to 17:00 that day matches, but a block
                // starting at 13:00 does not. A null BlockedDates throws here.
                if (BlockedDates.Exists((block) => ((date.Date.AddHours(12) >= block.StartTime && date.Date.AddHours(12) < block.EndTime))))
                    brush = Brush.IndianRed;
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
