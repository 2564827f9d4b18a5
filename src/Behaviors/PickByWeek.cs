/*
 * Widens any calendar selection to whole Sunday-to-Saturday weeks. Attaching subscribes to
 * SelectionChanged and keeps the calendar; detaching unsubscribes and drops it. On each change the
 * handler orders the range's ends, then moves the start back to Sunday and the end forward to
 * Saturday.
 */
using Microsoft.Maui;
using Syncfusion.Maui.Calendar;

namespace ZenvoLix.Behaviors
{
    public class PickByWeek : Behavior<SfCalendar>
    {
        SfCalendar calendar;

        private void Calendar_SelectionChanged(object sender, CalendarSelectionChangedEventArgs e)
        {
            int FirstDayOfWeek = (int)DayOfWeek.Sunday;
            // (0 - 1) % 7 is -1 in C#, so the next line wraps it to 6, Saturday.
            int LastDayOfWeek = (FirstDayOfWeek - 1) % 7;
            LastDayOfWeek = LastDayOfWeek < 0 ? 7 + LastDayOfWeek : LastDayOfWeek;

            CalendarDateRange range = (CalendarDateRange)e.NewValue;

            DateTime firstDate = range.StartDate.Value;
            DateTime lastDate = (range.EndDate ?? range.StartDate).Value;
            if (firstDate.CompareTo(lastDate) > 0)
            {
                DateTime temp = firstDate;
                firstDate = lastDate;
                lastDate = temp;
            }

            var firstDayOfWeek = (int)firstDate.DayOfWeek % 7;
            var lastDayOfWeek = (int)lastDate.DayOfWeek % 7;

            // For a single Wednesday (3), the start moves by 0 - 3 to Sunday and the end by 6 - 3
            // to Saturday.
            var DateFrom = firstDate.AddDays(FirstDayOfWeek - firstDayOfWeek);
            var DateTo = lastDate.AddDays(LastDayOfWeek - lastDayOfWeek);

            // The range is reassigned only when it moved, so a whole-week range, including one
            // this handler just set, is left alone.
            if (DateFrom.Date != firstDate || DateTo.Date != lastDate)
                calendar.SelectedDateRange = new CalendarDateRange(DateFrom, DateTo);
        }

        protected override void OnAttachedTo(SfCalendar bindable)
        {
            base.OnAttachedTo(bindable);
            calendar = bindable;
            calendar.SelectionChanged += Calendar_SelectionChanged;
        }

        protected override void OnDetachingFrom(SfCalendar bindable)
        {
            base.OnDetachingFrom(bindable);
            if (calendar != null)
                calendar.SelectionChanged -= Calendar_SelectionChanged;
            calendar = null;
        }
    }
}
