/*
 * Transaction list page for the signed-in user. On open it shows only today's transactions, from
 * server-time midnight to the next midnight. Picking a date on the calendar sets currentDate and
 * loads the Sunday-to-Saturday week around it. When the helper returns null, the current list is
 * kept. After a calendar load the grid view is refreshed explicitly and the calendar is hidden.
 */
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using ZenvoLix.Models.Dto;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Calendar;
using System.Threading.Tasks;

namespace ZenvoLix.Views;

public partial class TransactionsPage : ContentPage
{
    TransactionHelper transactionHelper;

    private DateTime currentDate = App.TORRONIXServerTime.CurrentDateTime;
    private CalendarDateRange selectedRange;
    private bool isCalendarVisible;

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

    public CalendarDateRange SelectedRange
    {
        get => selectedRange;
        set => selectedRange = value;
    }

    public DateTime CurrentDate
    {
        get { return currentDate; }
        set
        {
            currentDate = value;
            OnPropertyChanged(nameof(weekChosenString));
        }
    }
    public DateTime WeekStart
    {
        get
        {
            // DayOfWeek counts from Sunday as 0, so Thursday (4) goes back four days to that
            // week's Sunday.
            return currentDate.AddDays(-(int)currentDate.DayOfWeek);
        }
    }
    public DateTime WeekEnd
    {
        get
        {
            // Six days after the Sunday start; the time of day carried from currentDate sets where
            // the range ends.
            return currentDate.AddDays(-(int)currentDate.DayOfWeek).AddDays(6); // Set to the Saturday
        }
    }

    // Property to store the visibility state of the calendar
    public bool IsCalendarVisible
    {
        get => isCalendarVisible;
        set
        {
            isCalendarVisible = value;
            OnPropertyChanged(nameof(IsCalendarVisible));
        }
    }

    public string weekChosenString
    {
        get
        {
            return $"{WeekStart.Date.ToShortDateString()} - {WeekEnd.Date.ToShortDateString()}";
        }
    }

    private List<Transaction> transactions;
    public List<Transaction> Transactions
    {
        get { return transactions; }
        set
        {
            transactions = value;
            OnPropertyChanged(nameof(Transactions));
        }
    }

    public TransactionsPage()
	{
        IsBusy = true;
        
        transactionHelper = new TransactionHelper();

        Employee = App.User;
        // CurrentDate is set before SelectedRange so that WeekStart and WeekEnd are built from
        // server time.
        CurrentDate = App.TORRONIXServerTime.CurrentDateTime;

        SelectedRange = new CalendarDateRange(WeekStart, WeekEnd);
        transactions = new List<Transaction>();

        InitializeComponent();
        // init is async void and is not awaited, so IsBusy is cleared while the load may still be
        // running.
        init();

        IsBusy = false;
    }

    private async void init()
    {
        if (Employee != null)
        {
            this.Employee = employee;
            await this.getTransactions();
        }
        else
        {
            // With no signed-in user nothing is loaded and the page keeps its empty list.
            await this.DisplayAlert("Error", "Unable to get user data from database please try signing in again", "ok");
        }
    }

    private async Task<List<Transaction>> getTransactions()
    {
        // The window is from today's midnight to the next midnight by server time, whatever week
        // the calendar shows.
        var res = await transactionHelper.GetEmployeeTransactions(Employee.userId, App.TORRONIXServerTime.CurrentDateTime.Date, App.TORRONIXServerTime.CurrentDateTime.Date.AddDays(1));
        this.Transactions = res ?? this.Transactions;

        return res;
    }

    // Event handler for the TapGestureRecognizer
    private void ToggleCalendar(object sender, TappedEventArgs e)
    {
        // Each tap shows or hides the calendar; picking a date also hides it.
        IsCalendarVisible = !IsCalendarVisible;
    }

    // Event handler for date selection
    private async void DateSelected(object sender, CalendarSelectionChangedEventArgs e)
    {
        var calendarDateRange = (CalendarDateRange)e.NewValue;
        
        CurrentDate = calendarDateRange.StartDate.Value;
        // Uses App.User directly; a null result keeps the previous list.
        Transactions = (await transactionHelper.GetEmployeeTransactions(App.User.userId, WeekStart, WeekEnd))?.ToList() ?? Transactions;

        // The grid view is refreshed so it rebuilds from the new list.
        this.GridTransactions.View.Refresh();

        IsCalendarVisible = false;
    }


}
