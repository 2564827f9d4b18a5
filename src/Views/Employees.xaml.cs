/*
 * Shows employees loaded through a shared helper and reloads them each time the page appears. An
 * unfiltered copy is kept so search text can narrow the displayed list by username without
 * fetching again. Tapping a row opens an edit page for that employee, and the create button opens
 * one for a new blank employee. IsBusy is toggled around loading and navigation.
 */
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using Syncfusion.Maui.DataGrid;
namespace ZenvoLix.Views;

public partial class Employees : ContentPage
{
	/// <summary>
	/// Static, so one helper instance serves every Employees page.
	/// </summary>
	static EmployeeHelper EmployeeHelper = new EmployeeHelper();
	List<Employee> unfilteredEmployees;
	List<Employee> employeeList;

	public Employees()
	{
		EmployeeList = new List<Employee>();
		InitializeComponent();
	}

	protected async override void OnAppearing()
    {
		IsBusy = true;
        base.OnAppearing();

        await BindPage();

		IsBusy = false;
    }

	public List<Employee> UnfilteredEmployees
    {
		get => unfilteredEmployees;
        set
        {
			unfilteredEmployees = value;
            OnPropertyChanged(nameof(UnfilteredEmployees));
        }
    }

	public List<Employee> EmployeeList
    {
		get => employeeList;
        set
        {
			employeeList = value;
            OnPropertyChanged(nameof(EmployeeList));
        }
    }

    private async Task BindPage()
    {
		IsBusy = true;

        UnfilteredEmployees = await EmployeeHelper.GetEmployees();
		// Both properties share one list until a search replaces EmployeeList with a filtered
		// copy.
		EmployeeList = UnfilteredEmployees;

		IsBusy = false;
    }

    private async void EmployeeTapped(object sender, DataGridCellTappedEventArgs e)
    {
		IsBusy = true;

		if(e.RowData is Employee employee)
        {
			EmployeeEdit employeeEdit = new EmployeeEdit(employee);
			IsBusy = false;
            await Navigation.PushAsync(employeeEdit);
        }

		IsBusy = false;
	}

    private async void CreateEmployee_Clicked(object sender, EventArgs e)
    {
		IsBusy = true;
		EmployeeEdit employeeEdit = new EmployeeEdit(new Employee());
		IsBusy = false;
		await Navigation.PushAsync(employeeEdit);
    }

    private void SearchEmployeesTapped(object sender, TextChangedEventArgs e)
    {
		// Upper-casing both sides makes the match case-insensitive, and empty text matches every
		// username, so the full list shows again.
		var searchText = e.NewTextValue.ToUpper();
		EmployeeList = new List<Employee>(UnfilteredEmployees.Where(x => x.username.ToUpper().Contains(searchText)).ToList());
    }
}
