/*
 * Weekly time report page for the signed-in user. The selected week comes from currentDate, which
 * starts at the server time: WeekStart is the Sunday on or before it and WeekEnd is seven days
 * later. The constructor loads that week's report rows, and picking a date on the calendar moves
 * currentDate and reloads the rows for the new week. A data grid shows the rows, and its unbound
 * row shows a label and the sum of MinutesWorked, recomputed when the selection changes.
 */
using Amazon.Rekognition.Model;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using ZenvoLix.Styles;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Syncfusion.Maui.Calendar;
using Syncfusion.Maui.DataGrid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenvoLix.Views;

public partial class TimeReports : ContentPage
{
    TransactionHelper transactionHelper;
    /// <summary>
    /// Server time, not device time, sets the week shown first.
    /// </summary>
    private DateTime currentDate = App.TORRONIXServerTime.CurrentDateTime;

    // Property to store the visibility state of the calendar
    private bool isCalendarVisible;
    public bool IsCalendarVisible
    {
        get => isCalendarVisible;
        set
        {
            isCalendarVisible = value;
            OnPropertyChanged(nameof(IsCalendarVisible));
        }
    }

    private CalendarDateRange selectedRange;
    public CalendarDateRange SelectedRange
    {
        get => selectedRange;
        set => selectedRange = value;
    }

    public Employee employee { get; set; }
    public Employee Employee
    {
        get { return employee; }
        set
        {
            employee = value;
            OnPropertyChanged(nameof(Employee));
        }
    }

    public DateTime CurrentDate
    {
        get { return currentDate; }
        set
        {
            currentDate = value;
            // Only weekChosenString is announced; bindings to CurrentDate, WeekStart or WeekEnd
            // themselves are not told about the change.
            OnPropertyChanged(nameof(weekChosenString));
        }
    }
    public DateTime WeekStart
    {
        get
        {
            // DayOfWeek counts from Sunday as 0, so a Wednesday (3) goes back three days to
            // Sunday. The time of day is kept.
            return currentDate.AddDays(-(int)currentDate.DayOfWeek);
        }
    }
    public DateTime WeekEnd
    {
        get
        {
            // Seven days after WeekStart, which is the next Sunday at the same time of day.
            return currentDate.AddDays(-(int)currentDate.DayOfWeek).AddDays(7);
        }
    }
    public string weekChosenString
    {
        get
        {
            return $"{WeekStart.Date.ToShortDateString()} - {WeekEnd.Date.ToShortDateString()}";
        }
    }

    public List<TransactionReport> transactionReports;
    public List<TransactionReport> TransactionReports
    {
        get { return transactionReports; }
        set
        {
            transactionReports = value;
            OnPropertyChanged(nameof(TransactionReports));
        }
    }

    public TimeReports()
	{
        IsBusy = false;

        this.transactionHelper = new TransactionHelper();
        TransactionReports = new List<TransactionReport>();
        // The range is set before InitializeComponent so the calendar starts on the current week.
        SelectedRange = new CalendarDateRange(WeekStart, WeekEnd);

        // Runs as async void before InitializeComponent, so the page is built while the report
        // request is still pending.
        this.getTransactionReports();

        InitializeComponent();
	}

    private async void getTransactionReports()
    {
        this.Employee = App.User;
        var rep = await transactionHelper.GetEmployeeReportTransactions(Employee.userId, WeekStart, WeekEnd);
        // A null result keeps the rows already shown, which starts as an empty list.
        TransactionReports = rep ?? TransactionReports;
    }

    private void ShowCalendar(object sender, TappedEventArgs e)
    {
        IsCalendarVisible = true;
    }

    private async void DateSelected(object sender, CalendarSelectionChangedEventArgs e)
    {
        var calendarDateRange = (CalendarDateRange)e.NewValue;

        // Only the start of the picked range counts; the week is rebuilt around it.
        CurrentDate = calendarDateRange.StartDate.Value;
        var rep = await transactionHelper.GetEmployeeReportTransactions(Employee.userId, WeekStart, WeekEnd);
        TransactionReports = rep ?? TransactionReports;

        IsCalendarVisible = false;
    }

    private void timeTransactionReport_SelectionChanged(object sender, DataGridSelectionChangedEventArgs e)
    {
        // Redrawing the first unbound row makes the grid query it again, so the total is
        // recomputed.
        this.transactionReportGrid.InvalidateUnboundRow(this.transactionReportGrid.UnboundRows[0], true);
    }

    private void Datagrid_QueryUnboundRow(object sender, DataGridUnboundRowEventArgs e)
    {
        // Column 0 shows the label, column 1 stays blank and column 2 shows the total.
        if (e.RowColumnIndex.ColumnIndex == 0)
        {
            e.Value = "Total Time";
        }
        else if (e.RowColumnIndex.ColumnIndex == 1)
        {
         
        }
        else if (e.RowColumnIndex.ColumnIndex == 2)
        {
            // Sum over nullable doubles skips null MinutesWorked values and gives 0 for an empty
            // list.
            e.Value = TransactionReports.Sum(report => report.MinutesWorked);
        }
        // Marked handled for every column so the grid uses the value set here.
        e.Handled = true;
    }
}
