/*
 * Shows one employee for editing, with the page as its own binding context, and fills the work
 * center, schedule template and department lists from EmployeeHelper. Each time the page appears
 * it reloads the employee by userId and replaces the employee's photos with the list that
 * PopulatePreSignedUrlsAsync returns. Tapping a photo stores it and opens a popup. Deleting from
 * that popup removes the photo record and its faces, then reloads the employee the same way.
 * Create and Save commit the form, send the employee and pop the page.
 */
using ZenvoLix.Helpers;
using Microsoft.Maui.Controls;

namespace ZenvoLix.Views;

public partial class EmployeeEdit : ContentPage
{
    public Command AddPhotoCommand { get; set; }
    public Command OpenPhotoPopupCommand { get; set; }
    public Command OpenFacialDataCommand { get; set; }
    /// <summary>
    /// Nothing shown sets this to true, so OnAppearing always takes the reload path.
    /// </summary>
    private bool createNewEmployee = false;
    private bool photoPopupIsVisible = false;
    public bool PhotoPopupIsVisible
    {
        get
        {
            return photoPopupIsVisible;
        }
        set
        {
            photoPopupIsVisible = value;
            OnPropertyChanged(nameof(PhotoPopupIsVisible));
        }
    }
    /// <summary>
    /// Set by PhotoTapped and read by Delete_Clicked, so a delete acts on the photo that opened the
    /// popup.
    /// </summary>
    private ZenvoLix.Models.EmployeePhoto selectedPhoto {get; set;}
    /// <summary>
    /// Static, so every instance of this page shares one helper of each kind.
    /// </summary>
    static ZenvoLix.Helpers.EmployeeHelper EmployeeHelper { get; set; } = new ZenvoLix.Helpers.EmployeeHelper();
	static ZenvoLix.Helpers.AWSHelper AWSHelper { get; set; } = new ZenvoLix.Helpers.AWSHelper();
    private ZenvoLix.Models.Employee employee{get;set;}
	public ZenvoLix.Models.Employee Employee
    {
		get
		{
            return employee;
		}
		set
		{
            employee = value;
            OnPropertyChanged(nameof(Employee));
		}
    }

    private List<ZenvoLix.Models.WorkCenter> workcenters{get;set;}
    public List<ZenvoLix.Models.WorkCenter> Workcenters
    {
        get
        {
            return workcenters;
        }
        set
        {
            workcenters = value;
            OnPropertyChanged(nameof(Workcenters));
        }
    }
    private List<ZenvoLix.Models.ScheduleTemplate> scheduleTemplates{get;set;}
    public List<ZenvoLix.Models.ScheduleTemplate> ScheduleTemplates
    {
        get
        {
            return scheduleTemplates;
        }
        set
        {
            scheduleTemplates = value;
            OnPropertyChanged(nameof(ScheduleTemplates));
        }
    }
    private List<ZenvoLix.Models.Department> departments{get;set;}
    public List<ZenvoLix.Models.Department> Departments
    {
        get
        {
            return departments;
        }
        set
        {
            departments = value;
            OnPropertyChanged(nameof(Departments));
        }
    }
	/// <summary>
	/// The lists start empty so bindings never see null. Init is async void and returns at its
	/// first await, so IsBusy goes back to false before the lists have loaded.
	/// </summary>
	public EmployeeEdit(ZenvoLix.Models.Employee employee)
	{
        this.IsBusy = true;
		this.Employee = employee;

		this.BindingContext = this;

        this.Workcenters = new List<ZenvoLix.Models.WorkCenter>();
        this.ScheduleTemplates = new List<ZenvoLix.Models.ScheduleTemplate>();
        this.Departments = new List<ZenvoLix.Models.Department>();

        // The command properties raise no change notification, so they must be set before
        // InitializeComponent for the XAML bindings to pick them up.
        this.AddPhotoCommand = new Command(AddPhotoTapped);
        this.OpenPhotoPopupCommand = new Command(PhotoTapped);
        this.OpenFacialDataCommand = new Command(OpenFacialData);

        InitializeComponent();

        Init();
        this.IsBusy = false;
    }
    private async void OpenFacialData(object obj)
    {
        this.IsBusy = true;
        FacialDataInfo fdi = new FacialDataInfo(employee);

        await Navigation.PushAsync(fdi);
        this.IsBusy = false;
    }
    /// <summary>
    /// The three requests run one after another. The lists are assigned only once all three have
    /// returned, and each setter raises its own notification.
    /// </summary>
    private async void Init()
    {
        var workcenters = await EmployeeHelper.GetWorkCenters();
        var scheduleTemplates = await EmployeeHelper.GetSchedules();
        var departments = await EmployeeHelper.GetDepartments();
        this.Departments = departments;
        this.ScheduleTemplates = scheduleTemplates;
        this.Workcenters = workcenters;
    }

    protected override async void OnAppearing()
    {
        IsBusy = true;
        base.OnAppearing();
        if (createNewEmployee == false)
        {
            var employees = await EmployeeHelper.GetEmployees();
            // If no employee matches, the default argument keeps the current Employee instead of
            // null.
            Employee = employees.FirstOrDefault(employee => employee.userId == Employee.userId, Employee);
            if(Employee != null && Employee.employeePhotos != null && Employee.employeePhotos.Count > 0)
            {
                // The photo list is replaced after the Employee setter has already notified, so
                // notifying again lets bindings on the photos refresh.
                Employee.employeePhotos = await AWSHelper.PopulatePreSignedUrlsAsync(Employee.employeePhotos);
                OnPropertyChanged(nameof(Employee));
            }
        }
        IsBusy = false;
    }
    private async void AddPhotoTapped(object parameters)
    {
        await Navigation.PushAsync(new ZenvoLix.Views.EmployeePhotoCapture(Employee));
    }
    private async void PhotoTapped(object photo)
    {
        this.IsBusy = true;
        PhotoPopupIsVisible = true;
        // The command parameter must be an EmployeePhoto, or the cast throws.
        this.selectedPhoto = (ZenvoLix.Models.EmployeePhoto)photo;
        this.IsBusy = false;
    }
    private async void Create_Clicked(object sender, EventArgs e)
    {
        IsBusy = true;
        employeeEditForm.Commit();
        await EmployeeHelper.CreateEmployee(Employee);
        IsBusy = false;
        await Navigation.PopAsync();
    }
    private async void Save_Clicked(object sender, EventArgs e)
    {
        IsBusy = true;
        employeeEditForm.Commit();
        await EmployeeHelper.UpdateEmployee(Employee);
        IsBusy = false;
        await Navigation.PopAsync();
    }
    /// <summary>
    /// Only hides the popup. selectedPhoto keeps its value.
    /// </summary>
    private async void Cancel_Clicked(object sender, EventArgs e)
    {
        PhotoPopupIsVisible = false;
    }
    private async void Delete_Clicked(object sender, EventArgs e)
    {
        IsBusy = true;
        // Delete the photo entity
        await EmployeeHelper.DeleteEmployeePhoto(selectedPhoto.photoId);
        // Then Delete all faces if this is the only photo
        // if it isn't, then only delete the faces associated to this photo
        if(Employee.employeePhotos.Count <= 1)
        {
            // The count comes from the employee as loaded before this delete. With one photo, that
            // photo was the last one, so every face under awsUserId goes. With three photos, only
            // the faces tied to this photo's filename are deleted.
            await AWSHelper.DeleteAllFaces(Employee.awsUserId);
        }
        else
        {
            await AWSHelper.DeleteFaces(selectedPhoto.filename, Employee.awsUserId);
        }
        // Refresh employee and the employee photos
        var employees = await EmployeeHelper.GetEmployees();
        // First throws if the employee is no longer in the list, unlike the FirstOrDefault
        // fallback in OnAppearing.
        Employee = employees.First(employee => employee.userId == Employee.userId);
        if(Employee != null && Employee.employeePhotos != null && Employee.employeePhotos.Count > 0)
        {
            Employee.employeePhotos = await AWSHelper.PopulatePreSignedUrlsAsync(Employee.employeePhotos);
            OnPropertyChanged(nameof(Employee));
        }
        // Lastly, close the popup
        PhotoPopupIsVisible = false;
        IsBusy = false;
    }
}
