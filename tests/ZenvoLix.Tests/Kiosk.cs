using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using ZenvoLix.Server;
using Device = ZenvoLix.Host.Device;

namespace ZenvoLix.Tests;

[CollectionDefinition("kiosk")]
public class KioskCollection : ICollectionFixture<Kiosk>
{
}

/// <summary>
/// The server and the device stand-ins, started anew for each test on one port, as the app's AWS
/// clients keep the first service URL they are given.
/// </summary>
public sealed class Kiosk : IDisposable
{
    public readonly int Port = FreePort();
    private WebApplication server;
    private Device device;

    internal static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// A freshly seeded server and a kiosk whose clock runs on server time; the version alert is
    /// declined unless it is kept.
    /// </summary>
    public Device Fresh(bool keepVersionAlert = false)
    {
        Dispose();
        server = StubServer.Create(Port);
        server.StartAsync().GetAwaiter().GetResult();
        App.User = null;
        device = Device.Start(Port);
        Assert.True(device.WaitFor("ALERT Version"), device.Screen());
        if (!keepVersionAlert)
        {
            device.Answer("No Thanks");
        }
        Assert.True(SpinWait.SpinUntil(() => App.TORRONIXServerTime.CurrentDateTime.Year > 2000, 10000));
        return device;
    }

    /// <summary>
    /// Opens the face overlay with the given button and confirms with the camera seeing the image.
    /// </summary>
    public static void Face(Device device, string button, string image)
    {
        device.Camera(image);
        device.Tap(button);
        device.Tap(button == "LogIn" ? "Login" : "Clock In/Out");
    }

    public void Dispose()
    {
        device?.Dispose();
        server?.StopAsync().GetAwaiter().GetResult();
        server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }
}
