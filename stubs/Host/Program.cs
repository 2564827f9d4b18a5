// Stand-in for the Android tablet: runs the API stand-in and the app, and takes one command a line.
using System.Globalization;
using ZenvoLix.Host;
using ZenvoLix.Server;

var port = args.Length > 0 ? int.Parse(args[0])
    : int.TryParse(Environment.GetEnvironmentVariable("ZENVOLIX_PORT"), out var p) ? p : 7443;
var server = StubServer.Create(port);
await server.StartAsync();
using (var device = ZenvoLix.Host.Device.Start(port))
{
    Console.WriteLine(device.Screen());
    for (string line; (line = Console.ReadLine()?.Trim()) != null && line != "quit";)
    {
        var (command, rest) = line.IndexOf(' ') is var i and > 0 ? (line[..i], line[(i + 1)..].Trim()) : (line, "");
        var pair = rest.Split('=', 2).Select(s => s.Trim()).Append("").ToArray();
        try
        {
            switch (command)
            {
                case "tap": device.Tap(rest); break;
                case "type": device.Type(pair[0], pair[1]); break;
                case "pick": device.Pick(pair[0], pair[1]); break;
                case "date": device.PickDate(DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                case "camera": device.Camera(rest); break;
                case "answer": device.Answer(rest); break;
                case "back": device.Back(); break;
                case "menu": device.Menu(); break;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
                case "show": case "": break;
                default: Console.WriteLine("commands: tap, type, pick, date, camera, answer, back, menu, wait, show, quit"); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"! {e.Message}");
        }
        Console.WriteLine(device.Screen());
        Console.WriteLine("--");
    }
}
await server.StopAsync();
