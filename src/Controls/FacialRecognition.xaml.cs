/*
 * Runs a camera-based face login: it captures JPEG frames, compresses each one, searches a face
 * collection through AWSHelper.FindFace, and turns the matching face's UserId into an employee
 * through AccountHelper.AWSLogin. On a match it stores the employee in Preferences and
 * SecureStorage, sets App.User and raises OnFormClosed. The constructor starts loading the
 * collection's face list into Faces, and matching is checked against that list. ScanStreamForUser
 * makes up to five attempts and sets IsBusy on the main thread while it runs. CancelCommand stops
 * a scan through the shared _cancellationTokenSource.
 */
using Amazon.Rekognition.Model;
using Camera.MAUI;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Image = Amazon.Rekognition.Model.Image;

namespace ZenvoLix.Controls;

public partial class FacialRecognition : ContentView
{
    /// <summary>
    /// Face list from RecognizeUsersInCollection, filled by GetFaces. A match from FindFace counts
    /// only if its FaceId also appears here.
    /// </summary>
    List<Face> Faces;
    /// <summary>
    /// Static, so every FacialRecognition instance shares these helper objects.
    /// </summary>
    private static readonly AWSHelper AWSHelper = new AWSHelper();
    private static readonly EmployeeHelper EmployeeHelper = new EmployeeHelper();
    private static readonly AccountHelper AccountHelper = new AccountHelper();
    private static readonly LoggingHelper LoggingHelper = new();

    public static readonly BindableProperty ConfirmationTextProperty = BindableProperty.Create(nameof(ConfirmationText), typeof(string), typeof(FacialRecognition));

    /// <summary>
    /// Static, so a value set through one instance applies to every instance. It becomes State in
    /// each successful-login event.
    /// </summary>
    public static FormClosedState type { get; set; } = FormClosedState.Login;
    private bool isBusy;
    private CancellationTokenSource _cancellationTokenSource;
    /// <summary>
    /// GetEmployeeFromFace uses a strict comparison: a match at 99.0 is dropped and one at 99.4 is
    /// kept. TakePhoto does not apply this threshold.
    /// </summary>
    private float similarityThreshold = 99f;
    public Command TakePhotoCommand { get; }
    public Command ListFacesCommand { get; }
    public Command CancelCommand { get; }

    public FacialRecognition()
    {
        TakePhotoCommand = new Command(TakePhotoTapped);
        ListFacesCommand = new Command(ListFacesTapped);
        CancelCommand = new Command(CancelTapped);
        InitializeComponent();
        // Not awaited: Faces stays null until the collection listing returns, and a scan before
        // then finds no one.
        GetFaces();
    }

    /// <summary>
    /// If the call throws, the exception stays inside the unawaited task and Faces remains null.
    /// </summary>
    private async Task GetFaces()
    {
        Faces = (await AWSHelper.RecognizeUsersInCollection()).Faces;
    }

    public event FormClosed OnFormClosed;

    public string ConfirmationText
    {
        get { return (string)GetValue(ConfirmationTextProperty); }
        set { SetValue(ConfirmationTextProperty, value); }
    }

    public bool IsBusy
    {
        get => isBusy;
        set
        {
            isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    /// <summary>
    /// With two or more cameras it picks index 1, otherwise index 0. With none, Camera is left as
    /// it was. The camera is then stopped and restarted on the main thread.
    /// </summary>
    private void CamerasLoaded(object sender, EventArgs e)
    {
        if (CameraView.Cameras.Count > 0)
        {
            CameraView.Camera = CameraView.Cameras.Count > 1 ? CameraView.Cameras[1] : CameraView.Cameras[0];
        }

        MainThread.BeginInvokeOnMainThread(async () =>
        {
            await CameraView.StopCameraAsync();
            await CameraView.StartCameraAsync();
        });
    }

    private async void TakePhotoTapped(object parameters)
    {
        await ScanStreamForUser();
    }

    /// <summary>
    /// Makes one match attempt with no retries and no IsBusy changes.
    /// </summary>
    private async Task ProcessPhoto(Stream stream)
    {
        var image = await CompressAndConvertToImage(stream);
        var employee = await GetEmployeeFromFace(image);

        if (employee != null)
        {
            await HandleEmployeeLogin(employee);
        }
    }

    /// <summary>
    /// Each call replaces _cancellationTokenSource, so CancelTapped affects only the latest scan.
    /// Cancellation is checked only at the top of the loop, so an attempt already in FindFace or
    /// AWSLogin runs to its end first. A null photo or a failed match still uses up one of the five
    /// attempts, each followed by a 100 ms pause.
    /// </summary>
    private async Task ScanStreamForUser()
    {
        await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = true; });

        Stream stream = null;
        int attempts = 0;
        _cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = _cancellationTokenSource.Token;

        while (attempts < 5 && !cancellationToken.IsCancellationRequested)
        {
            try
            {
                stream = await CameraView.TakePhotoAsync(ImageFormat.JPEG);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex);
                // Switches to the first front-facing camera, or to null if there is none, and ends
                // the scan.
                CameraView.Camera = CameraView.Cameras.FirstOrDefault(c => c.Position == CameraPosition.Front);
                break;
            }


            if (stream != null)
            {
                var image = await CompressAndConvertToImage(stream);
                var employee = await GetEmployeeFromFace(image);

                if (employee != null)
                {
                    // Cancelling here and breaking leaves attempts below five, so the failure
                    // alert is skipped.
                    _cancellationTokenSource.Cancel();
                    await HandleEmployeeLogin(employee);
                    break;
                }
            }

            await Task.Delay(100);
            attempts++;
        }
        // The alert shows only after all five attempts were used and nobody is logged in. A
        // capture failure leaves the loop earlier, skipping this alert.
        if (attempts >= 5 && App.User == null)
        {
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Error", "no se puede reconocer al usuario. \n Unable to reconize user.", "De acuerdo");
        }


        await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });
    }


    /// <summary>
    /// Passes 5242880 (5 × 1024 × 1024) to ImageCompressor, then copies the result into a
    /// MemoryStream used as the image bytes.
    /// </summary>
    private async Task<Image> CompressAndConvertToImage(Stream stream)
    {
        var memoryStream = new MemoryStream();
        stream = await ImageCompressor.CompressImage(stream, 5242880);
        stream.CopyTo(memoryStream);
        return new Image { Bytes = memoryStream };
    }

    /// <summary>
    /// Returns null when FindFace gives no response, when Faces is null, or when no filtered match
    /// has a UserId. For example, with matches at 99.7 and 98.2, only the 99.7 FaceId is kept.
    /// IntersectBy yields entries in Faces' own order, and the first entry with a non-empty UserId
    /// is used.
    /// </summary>
    private async Task<Models.Employee> GetEmployeeFromFace(Image image)
    {
        var faceResponse = await AWSHelper.FindFace(image);

        if (faceResponse != null && faceResponse.FaceMatches.Count > 0)
        {
            var matchingFace = Faces?.IntersectBy(faceResponse.FaceMatches.OrderByDescending(fm => fm.Similarity).Where(fm => fm.Similarity > similarityThreshold).Select(x => x.Face.FaceId), y => y.FaceId).ToList().FirstOrDefault(f => f.UserId != null && f.UserId != string.Empty);

            if (matchingFace is not null)
            {
                return await AccountHelper.AWSLogin(matchingFace.UserId);
            }
        }

        return null;
    }

    /// <summary>
    /// Each storage write has its own try block, so one failure does not stop the later writes. If
    /// the Preferences write fails, the SecureStorage "Account" entry is removed. App.User is set
    /// whatever the storage outcome. IsBusy is reset only when there is a subscriber; otherwise
    /// ScanStreamForUser resets it at its end.
    /// </summary>
    private async Task HandleEmployeeLogin(Employee employee)
    {
        try
        {
            Preferences.Set("Account", JsonConvert.SerializeObject(employee));
        }
        catch (Exception)
        {
            try
            {
                SecureStorage.Remove("Account");
            }
            catch { }
        }

        try
        {
            await SecureStorage.SetAsync("Account", JsonConvert.SerializeObject(employee));
        }
        catch (Exception)
        {
            try
            {
                SecureStorage.Remove("Account");
            }
            catch { }
        }

        try
        {
            await SecureStorage.SetAsync("ReconizedLoginDate", JsonConvert.SerializeObject(App.TORRONIXServerTime.CurrentDateTime));
        }
        catch (Exception)
        {
            try
            {
                SecureStorage.Remove("ReconizedLoginDate");
            }
            catch { }

        }

        App.User = employee;

        if (OnFormClosed != null)
        {
            await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });

            OnFormClosed(this, new FormClosedEventArgs()
            {
                State = type,
                Employee = employee
            });
        }
    }

    /// <summary>
    /// Single-shot variant. It takes any FaceMatch with no similarity threshold, lowercases the
    /// UserId, and shows a separate alert for each failure. Any exception ends in the "Login
    /// Failed" alert.
    /// </summary>
    private async Task TakePhoto()
    {
        await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = true; });

        Stream stream = await CameraView.TakePhotoAsync(ImageFormat.JPEG);
        try
        {
            if (stream != null)
            {
                MemoryStream memoryStream = new MemoryStream();
                stream = await ImageCompressor.CompressImage(stream, 5242880);
                Image image = new Image();
                stream.CopyTo(memoryStream);
                image.Bytes = memoryStream;

                SearchFacesByImageResponse response = await AWSHelper.FindFace(image);

                if (response != null && response.FaceMatches.Count > 0)
                {
                    var matchingFace = (from Face f in Faces join FaceMatch fm in response.FaceMatches on f.FaceId equals fm.Face.FaceId select f).FirstOrDefault();

                    if (matchingFace != null)
                    {
                        ZenvoLix.Models.Employee employee = await AccountHelper.AWSLogin(matchingFace.UserId.ToLower());

                        if (employee != null)
                        {
                            try
                            {
                                Preferences.Set("Account", JsonConvert.SerializeObject(employee));

                                await SecureStorage.SetAsync("Account", JsonConvert.SerializeObject(employee));
                                await SecureStorage.SetAsync("ReconizedLoginDate", JsonConvert.SerializeObject(App.TORRONIXServerTime.CurrentDateTime));
                            }
                            catch (Exception)
                            {

                            }

                            if (OnFormClosed != null)
                            {
                                await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });
                                OnFormClosed(this, new FormClosedEventArgs() { State = type, Employee = employee });
                                // Returning here skips the final IsBusy reset, which already
                                // happened just above.
                                return;
                            }

                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Alert", "Unknown User. Please try again.", "Ok");
                        }

                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", "Face not recognized. Please try again.", "Ok");
                    }
                }
                else
                {
                    // The alert is not awaited, so IsBusy is cleared while the alert is still
                    // showing.
                    _ = Application.Current.MainPage.DisplayAlert("Login Failed", "Please try again", "Ok");
                }
            }
        }
        catch (Exception ex)
        {
            _ = Application.Current.MainPage.DisplayAlert("Login Failed", "Please try again", "Ok");
        }

        await MainThread.InvokeOnMainThreadAsync(() => { IsBusy = false; });
    }

    /// <summary>
    /// Requests the collection listing again, but the result is not assigned to Faces.
    /// </summary>
    private async void ListFacesTapped(object parameters)
    {
        await AWSHelper.RecognizeUsersInCollection();
    }

    /// <summary>
    /// Works even when no scan has started. Cancelling stops a running scan before its next
    /// attempt, and the event carries State Cancel with no Employee.
    /// </summary>
    private void CancelTapped(object parameters)
    {
        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource.Cancel();
        }

        if (OnFormClosed != null)
        {
            OnFormClosed(this, new FormClosedEventArgs() { State = FormClosedState.Cancel });
        }
    }

    /// <summary>
    /// Employee is null when State is Cancel.
    /// </summary>
    public class FormClosedEventArgs : EventArgs
    {
        public FormClosedState State { get; set; }
        public Employee Employee { get; set; }
    }

    public delegate void FormClosed(object sender, FormClosedEventArgs e);

    public enum FormClosedState
    {
        Cancel, Login, ClockInOut
    }
}
