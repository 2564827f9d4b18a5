/*
 * Colors a day IndianRed when its midnight falls between the calendar day of any blockout's start
 * and that blockout's end, and Transparent otherwise or for values that are not a DateTime.
 */
using ZenvoLix.Models.Dto;
using System.Collections.Generic;
using System.Globalization;

namespace ZenvoLix.Converters
{
    public class SchedulerTopBGConverter : BindableObject, IValueConverter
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
                // The start is compared by day only and the end by exact time. A block from the
                // 5th at 13:00 to the 6th at 09:00 marks both the 5th and the 6th, while a block
                // ending on the 6th at 00:00 marks only the 5th.
                if (BlockedDates.Exists((block) => (date.Date >= block.StartTime.Date && date.Date < block.EndTime)))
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
