/*
 * Code-behind for a page that holds one employee and a boolean flag that starts true. Both setters
 * raise property-change notifications so bound controls refresh.
 */
using ZenvoLix.Models;
namespace ZenvoLix.Views;

public partial class EmployeePhotoCapture : ContentPage
{
    Employee employee;
	public EmployeePhotoCapture(Employee employee)
	{
		// Assigned before InitializeComponent, so the employee is already set when the page's
		// components are created.
		Employee = employee;
        InitializeComponent();
	}
	public Employee Employee
    {
        get => employee;
        set
        {
            employee = value;
            OnPropertyChanged(nameof(Employee));
        }
    }

    public bool IsFacialCaptureVisible
    {
        get => isFacialCaptureVisible;
        set
        {
            isFacialCaptureVisible = value;
            OnPropertyChanged(nameof(IsFacialCaptureVisible));
        }
    }

    bool isFacialCaptureVisible = true;

}
