/*
 * Replaces an employee's face data with new camera shots. The take-photo command first clears the
 * employee's indexed faces and stored photo records. It then captures up to five shots until three
 * have been uploaded and indexed, and finally pops the page. Each kept shot is compressed, its AWS
 * user is checked or created, and it is recorded both through EmployeeHelper and in the bound
 * employee's photo list, which the capture loop counts. IsBusy is set and cleared on the main
 * thread around the whole run.
 */
using Amazon.Rekognition.Model;
using Camera.MAUI;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using System.Text.RegularExpressions;

namespace ZenvoLix.Controls;

public partial class FacialCapture : ContentView
{
    List<Face> Faces;
    List<Employee> Employees;

    private bool isBusy;

    /// <summary>
    /// The binding is TwoWay, so the employee object assigned in EnsureAWSUserExists also reaches
    /// the bound source.
    /// </summary>
    public static readonly BindableProperty employeeProperty = BindableProperty.Create(nameof(employee), typeof(Employee), typeof(FacialCapture), null, BindingMode.TwoWay);
    public Command TakePhotoCommand { get; }

    public Command CancelCommand { get; }

    public Employee employee
    {
        get { return (Employee)GetValue(employeeProperty); }
        set { SetValue(employeeProperty, value); }
    }

    /// <summary>
    /// Raises change notification itself because the backing field is plain; the scan sets it on
    /// the main thread.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        set
        {
            isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    private EmployeeHelper EmployeeHelper = new EmployeeHelper();
    private AWSHelper awsHelper = new AWSHelper();
    public FacialCapture()
    {
        TakePhotoCommand = new Command(ScanFaceDataTapped);
        CancelCommand = new Command(CancelTapped);

        InitializeComponent();
    }

    /// <summary>
    /// With several cameras, index 1 is taken; with exactly one, that one; with none, null. The
    /// stop and start pair on the main thread makes the new selection take effect.
    /// </summary>
    private void CamerasLoaded(object sender, EventArgs e)
    {
        // Set the camera to the front, or the only one there is
        CameraView.Camera = CameraView.Cameras.Count > 1 ? CameraView.Cameras[1] : CameraView.Cameras.FirstOrDefault();

        // Restart camera to apply changes
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await CameraView.StopCameraAsync();
            await CameraView.StartCameraAsync();
        });
    }

    private async void ScanFaceDataTapped(object parameters)
    {
        await scanFaces();
    }

    /// <summary>
    /// Deletion runs before capture so the new photos replace the old set rather than add to it.
    /// The page pops even when fewer than three photos were kept.
    /// </summary>
    private async Task scanFaces()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            IsBusy = true;
        });

        await DeleteExistingFaces();
        await CaptureAndProcessPhotos();

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            IsBusy = false;
        });

        // Return to the previous page
        await Navigation.PopAsync();
    }

    private async Task DeleteExistingFaces()
    {
        await awsHelper.DeleteAllFaces(employee.awsUserId);
        foreach (EmployeePhoto photo in employee.employeePhotos)
        {
            await EmployeeHelper.DeleteEmployeePhoto(photo.photoId);
        }
        // Clearing the list makes the capture loop's count start at zero.
        employee.employeePhotos.Clear();
    }

    private async Task CaptureAndProcessPhotos()
    {
        int attempts = 0;
        // Stops at three kept photos or five tries, whichever comes first. For example, after two
        // failed captures, the remaining three tries must all upload to reach three photos.
        while (employee.employeePhotos.Count < 3 && attempts < 5)
        {
            Stream? photoStream = await CapturePhoto();
            if (photoStream != null)
            {
                await ProcessPhoto(photoStream);
            }
            attempts++;
        }
    }

    private async Task<Stream?> CapturePhoto()
    {
        try
        {
            return await CameraView.TakePhotoAsync(ImageFormat.JPEG);
        }
        catch (Exception ex)
        {
            // A failed capture switches to the front-facing camera, if any, for the next try and
            // returns null, which still uses up an attempt.
            Console.WriteLine(ex);
            // Set front camera
            CameraView.Camera = CameraView.Cameras.FirstOrDefault(c => c.Position == CameraPosition.Front);
            return null; // Return null if photo capture fails
        }
    }

    private async Task ProcessPhoto(Stream stream)
    {
        stream = await ImageCompressor.CompressImage(stream, 5242880); // 5 MB max size
        // Runs for each captured photo, so the collection's user list is fetched once per
        // processed shot.
        await EnsureAWSUserExists();

        string guid = Guid.NewGuid().ToString();
        // The {1} interpolates the constant 1, so a name reads id-guid1.jpeg; the guid keeps names
        // distinct across runs.
        EmployeePhoto photo = new EmployeePhoto
        {
            employeeId = employee.userId!.Value,
            filename = $"{employee.awsUserId}-{guid}{1}.jpeg",
            url = $"https://faces.example/{employee.awsUserId}-{guid}{1}.jpeg",
            isPrimary = false
        };

        // The record and list entry are added only after a successful upload and index, so a
        // failed upload counts as an attempt but not as a photo.
        if (await awsHelper.UploadAndIndexPhoto(employee.awsUserId!, stream, photo.filename))
        {
            await EmployeeHelper.AddEmployeeePhoto(photo);
            employee.employeePhotos.Add(photo);
        }
    }

    private async Task EnsureAWSUserExists()
    {
        List<User> users = await awsHelper.ListUsersInCollection();
        string storedAwsUserId = employee.awsUserId;
        // An id that is empty or holds characters other than lowercase letters, digits and _ . - :
        // is rebuilt from the username with spaces removed and lowercased, then saved. The
        // employee returned by the update replaces the bound one.
        if (string.IsNullOrEmpty(employee.awsUserId) || !Regex.IsMatch(employee.awsUserId, @"^[a-z0-9_.\-:]+$"))
        {
            employee.awsUserId = employee.username.Replace(" ", "").ToLower() ?? "";
            employee = await EmployeeHelper.UpdateEmployee(employee);
        }

        if (!users.Exists(user => user.UserId == employee.awsUserId))
        {
            await awsHelper.CreateUser(employee.awsUserId);
        }
        else if (employee.awsUserId != storedAwsUserId)
        {
            // Only an id rebuilt above that clashes with an existing user gets a lettered one; the
            // employee's own stored user is kept as it is.
            string awsusername = employee.firstName + employee.lastName;
            // The suffix comes from how many users already have exactly firstName+lastName as
            // their id; for example, none gives "a" and one gives "b".
            string validuser = awsHelper.SanitizeToAwsId(awsusername + GetUniqueLetter(users.Count(user => user.UserId == awsusername)));
            await awsHelper.CreateUser(validuser);
        }
    }

    /// <summary>
    /// Single-shot path that names the photo by the current photo count plus one, so with two
    /// existing photos it becomes id-3.jpeg. It saves the record before uploading and does not look
    /// at the upload result.
    /// </summary>
    private async Task TakePhoto()
    {

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            IsBusy = true;
        });

        Stream? stream = await CameraView.TakePhotoAsync(ImageFormat.JPEG);
        if (stream != null)
        {

            List<User> users = await awsHelper.ListUsersInCollection();
            if (employee.awsUserId == null || employee.awsUserId == string.Empty)
            {
                employee.awsUserId = employee.username.Replace(" ", "").ToLower() ?? "";
                await EmployeeHelper.UpdateEmployee(employee);
                await awsHelper.CreateUser(employee.awsUserId);
            }

            if (!users.Exists(user => user.UserId == employee.awsUserId))
            {
                await awsHelper.CreateUser(employee.awsUserId);
            }

            if (employee.awsUserId != null)
            {
                int photos = employee.employeePhotos.Count;
                EmployeePhoto photo = new EmployeePhoto()
                {
                    employeeId = employee.userId!.Value,
                    filename = $"{employee.awsUserId}-{photos + 1}.jpeg",
                    url = $"https://faces.example/{employee.awsUserId}-{photos + 1}.jpeg",
                    isPrimary = false
                };

                await EmployeeHelper.AddEmployeeePhoto(photo);
                await awsHelper.UploadAndIndexPhoto(employee.awsUserId, stream, photo.filename);
            }
        }

        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            IsBusy = false;
        });

        // Return to the employee page
        await Navigation.PopAsync();
    }

    private async void CancelTapped(object parameters)
    {
        await Navigation.PopAsync();
    }

    /// <summary>
    /// Turns a count into letters like spreadsheet columns: 0 gives a, 25 gives z, 26 gives aa, 27
    /// gives ab. Each pass prepends the lowest letter, then divides and subtracts one so there is
    /// no zero digit. For 26, the remainder 0 gives a and count becomes 0; the next pass adds
    /// another a, count becomes -1, and the loop ends.
    /// </summary>
    string GetUniqueLetter(int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(nameof(count), "Count cannot be negative.");

        string result = "";

        do
        {
            int remainder = count % 26;
            char letter = (char)('a' + remainder);
            result = letter + result;

            count = (count / 26) - 1;
        }
        while (count >= 0);

        return result;
    }

}
