// Stand-in for the ZenvoLix API server, S3 and Rekognition: serves on https://localhost:{port}.
var port = args.Length > 0 ? int.Parse(args[0])
    : int.TryParse(Environment.GetEnvironmentVariable("ZENVOLIX_PORT"), out var p) ? p : 7443;
Console.WriteLine($"ZenvoLix stand-in server on https://localhost:{port}");
await ZenvoLix.Server.StubServer.Create(port).RunAsync();
