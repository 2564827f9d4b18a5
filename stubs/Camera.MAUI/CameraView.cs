// Stand-in for the Camera.MAUI package: a back and a front camera that "see" the image file named by PictureFile.
using Microsoft.Maui.Controls;

namespace Camera.MAUI;

public enum CameraPosition { Back, Front }

public enum ImageFormat { JPEG }

public enum CameraResult { Success, NoCameraSelected }

public class CameraInfo
{
    public string Name { get; init; }
    public CameraPosition Position { get; init; }
}

public class CameraView : ContentView
{
    /// <summary>Path of the image file the camera sees; set by the host. Null or empty: no picture.</summary>
    public static string PictureFile { get; set; }

    public CameraView()
    {
        HandlerChanged += (s, e) =>
        {
            if (Handler != null)
                CamerasLoaded?.Invoke(this, EventArgs.Empty);
        };
    }

    public List<CameraInfo> Cameras { get; } = new()
    {
        new CameraInfo { Name = "Back", Position = CameraPosition.Back },
        new CameraInfo { Name = "Front", Position = CameraPosition.Front }
    };

    public CameraInfo Camera { get; set; }

    public event EventHandler CamerasLoaded;

    public Task<CameraResult> StartCameraAsync() => Task.FromResult(Camera == null ? CameraResult.NoCameraSelected : CameraResult.Success);

    public Task<CameraResult> StopCameraAsync() => Task.FromResult(CameraResult.Success);

    public Task<Stream> TakePhotoAsync(ImageFormat imageFormat = ImageFormat.JPEG) =>
        Task.FromResult<Stream>(string.IsNullOrEmpty(PictureFile) ? null : new MemoryStream(File.ReadAllBytes(PictureFile)));
}
