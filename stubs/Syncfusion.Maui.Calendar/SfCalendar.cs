// Stand-in for the Syncfusion.Maui.Calendar package: no day grid, a Label shows the selected range.
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.Calendar;

/// <summary>
/// Unlike the Syncfusion calendar's tappable day grid, this shows the selected range only as Label
/// text, so a range changes only when code sets SelectedDateRange; SelectionMode is ignored.
/// </summary>
public enum CalendarSelectionMode { Single, Range }

public class SfCalendar : ContentView
{
    public static readonly BindableProperty SelectedDateRangeProperty = BindableProperty.Create(nameof(SelectedDateRange), typeof(CalendarDateRange), typeof(SfCalendar),
        propertyChanged: (b, o, n) => ((SfCalendar)b).OnSelectedDateRangeChanged(o, n));

    readonly Label label = new();

    public SfCalendar() => Content = label;

    public CalendarSelectionMode SelectionMode { get; set; }

    public CalendarDateRange SelectedDateRange
    {
        get => (CalendarDateRange)GetValue(SelectedDateRangeProperty);
        set => SetValue(SelectedDateRangeProperty, value);
    }

    public event EventHandler<CalendarSelectionChangedEventArgs> SelectionChanged;

    void OnSelectedDateRangeChanged(object oldValue, object newValue)
    {
        var range = (CalendarDateRange)newValue;
        label.Text = range == null ? null : $"{range.StartDate?.ToShortDateString()} - {range.EndDate?.ToShortDateString()}";
        SelectionChanged?.Invoke(this, new CalendarSelectionChangedEventArgs { OldValue = oldValue, NewValue = newValue });
    }
}

public class CalendarDateRange
{
    public CalendarDateRange(DateTime? startDate, DateTime? endDate)
    {
        StartDate = startDate;
        EndDate = endDate;
    }

    public DateTime? StartDate { get; }
    public DateTime? EndDate { get; }
}

public class CalendarSelectionChangedEventArgs : EventArgs
{
    public object OldValue { get; init; }
    public object NewValue { get; init; }
}
