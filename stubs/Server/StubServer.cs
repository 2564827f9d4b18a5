// Stand-in for the ZenvoLix API server, S3 and Rekognition: an in-memory HTTPS server seeded from seed.json.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace ZenvoLix.Server;

/// <summary>
/// Serves employee, login, transaction and setting routes, S3-style object PUT and GET, and
/// Rekognition-style calls on POST / from memory, seeded from seed.json. A middleware gate lets
/// only one request run at a time. All state is lost when the process ends, unlike the real S3 and
/// Rekognition services.
/// </summary>
public static class StubServer
{
    /// <summary>
    /// Builds the server on https://localhost:{port} (ASP.NET dev certificate) with a fresh store.
    /// </summary>
    public static WebApplication Create(int port)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(port, o => o.UseHttps()));
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new WallClock()));
        var app = builder.Build();

        var json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new WallClock() } };
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), json);
        var objects = new ConcurrentDictionary<string, byte[]>();
        var faces = new FaceStore();
        foreach (var (key, file) in seed.Objects)
            objects[seed.Bucket + "/" + key] = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, file));
        foreach (var e in seed.Employees)
            foreach (var p in e.EmployeePhotos)
                faces.Seed(e.AwsUserId, p.Filename, objects[seed.Bucket + "/" + p.Filename]);
        var transactions = new List<Transaction>();
        var tabletLog = new List<TabletLog>();
        var photoIds = seed.Employees.SelectMany(e => e.EmployeePhotos).Max(p => p.PhotoId);

        // One request at a time, so the plain lists need no locks.
        var gate = new SemaphoreSlim(1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try { await next(ctx); } finally { gate.Release(); }
        });

        IResult Data(object data) => Results.Ok(new { data });
        IResult Bad(string message) => Results.BadRequest(new { errorMessage = message });
        Employee Find(int? userId) => seed.Employees.FirstOrDefault(e => e.UserId == userId);

        var api = app.MapGroup("/api/ClockIn");
        api.MapPost("/loginaws", (Employee r) =>
            seed.Employees.FirstOrDefault(e => string.Equals(e.AwsUserId, r.AwsUserId, StringComparison.OrdinalIgnoreCase)) is { } e ? Data(e) : Results.NotFound());
        api.MapPost("/login", (Login r) =>
        {
            var e = seed.Employees.FirstOrDefault(e => e.Username == r.Username);
            var ok = e != null && seed.Passwords.GetValueOrDefault(e.UserId.Value) == r.Password;
            return Data(new { isAuthSuccessful = ok, errorMessage = ok ? null : "Invalid user name or password.", token = ok ? Guid.NewGuid().ToString("N") : null, user = ok ? e : null });
        });
        api.MapGet("/active-employees", () => Data(seed.Employees));
        api.MapGet("/departments", () => Data(seed.Departments));
        api.MapGet("/schedules", () => Data(seed.Schedules));
        api.MapGet("/get-workcenters", () => Data(seed.Workcenters));
        api.MapPost("/create-employee", (Employee r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Username))
                return Bad("User name is required.");
            r.UserId = seed.Employees.Max(e => e.UserId) + 1;
            r.EmployeeStatusId ??= 1;
            r.EmployeePhotos = new();
            seed.Employees.Add(r);
            return Data(r);
        });
        api.MapPost("/update-employee", (Employee r) =>
        {
            if (string.IsNullOrWhiteSpace(r.Username))
                return Bad("User name is required.");
            var old = Find(r.UserId);
            if (old == null)
                return Bad("Employee not found.");
            r.EmployeePhotos = old.EmployeePhotos;
            r.EmployeeStatusId ??= old.EmployeeStatusId;
            seed.Employees[seed.Employees.IndexOf(old)] = r;
            return Data(r);
        });
        api.MapPost("/add-employee-photo", (Photo r) =>
        {
            var e = Find(r.EmployeeId);
            if (e == null)
                return Bad("Employee not found.");
            r.PhotoId = ++photoIds;
            r.IsPrimary = e.EmployeePhotos.Count == 0;
            e.EmployeePhotos.Add(r);
            return Data(r);
        });
        api.MapPost("/delete-employee-photo", (Photo r) =>
            Data(seed.Employees.Sum(e => e.EmployeePhotos.RemoveAll(p => p.PhotoId == r.PhotoId)) > 0));
        api.MapPost("/add-transaction", (Transaction t) =>
        {
            t.TransactionId = transactions.Count + 1;
            transactions.Add(t);
            return Data(t);
        });

        IEnumerable<Transaction> InRange(Query q) => transactions
            .Where(t => t.EmployeeId == q.EmployeeId && t.TransactionDateTime >= q.StartDate && t.TransactionDateTime < q.EndDate)
            .OrderBy(t => t.TransactionDateTime);
        api.MapPost("/transactions-by-employee", (Query q) => Data(InRange(q)));
        api.MapPost("/get-employee-transactions", (Query q) =>
        {
            // Each In is paired with the next Out; an In still open has no row yet.
            var e = Find(q.EmployeeId);
            var rows = new List<object>();
            DateTime? start = null;
            foreach (var t in InRange(q))
            {
                if (t.TransactionTypeId == 1)
                    start ??= t.TransactionDateTime;
                else if (t.TransactionTypeId == 2 && start != null)
                {
                    rows.Add(new
                    {
                        employeeId = q.EmployeeId,
                        startTime = start,
                        endTime = t.TransactionDateTime,
                        transactionTypeGroup = "In/Out",
                        showEmployee = q.ShowOnlyEmployee,
                        minutesWorked = (t.TransactionDateTime - start.Value).TotalMinutes,
                        displayName = e?.FirstName + " " + e?.LastName
                    });
                    start = null;
                }
            }
            return Data(rows);
        });

        app.MapPost("/api/account/setting", (Setting r) =>
            seed.Settings.FirstOrDefault(s => s.Name == r.Name) is { } s ? Data(s) : Results.NotFound());
        app.MapGet("/api/timestudy/server-time", () => Data(new { serverDate = DateTime.Now }));
        app.MapGet("/api/timestudy/server-time-string", () =>
        {
            var now = DateTime.Now;
            return Data(new
            {
                serverDateTime = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                serverDate = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                serverTime = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture)
            });
        });
        app.MapPost("/api/timestudy/add-tablet-log", (TabletLog r) =>
        {
            tabletLog.Add(r);
            return Data(new { statusCode = 200, message = "Success", isError = false });
        });

        // S3, path style; signatures are not checked and a pre-signed URL's query is ignored.
        app.MapPut("/{bucket}/{**key}", async (string bucket, string key, HttpRequest req, HttpResponse res) =>
        {
            var body = new MemoryStream();
            await req.Body.CopyToAsync(body);
            var bytes = body.ToArray();
            if (req.Headers.ContentEncoding.ToString().Contains("aws-chunked") || req.Headers["x-amz-content-sha256"].ToString().StartsWith("STREAMING-"))
                bytes = Unchunk(bytes);
            // Any bucket name is accepted, and an object is stored under it on first write; real
            // S3 answers NoSuchBucket for a bucket that does not exist.
            objects[bucket + "/" + key] = bytes;
            res.Headers.ETag = "\"" + Convert.ToHexStringLower(MD5.HashData(bytes)) + "\"";
            return Results.Ok();
        });
        // Every object comes back as image/jpeg whatever was uploaded, and a missing key gives a
        // 404 with no body; real S3 returns the stored Content-Type and a NoSuchKey XML error.
        app.MapGet("/{bucket}/{**key}", (string bucket, string key) =>
            objects.TryGetValue(bucket + "/" + key, out var bytes) ? Results.Bytes(bytes, "image/jpeg") : Results.NotFound());

        // Rekognition, AWS JSON 1.1: the operation is named in X-Amz-Target.
        app.MapPost("/", async (HttpRequest req) =>
            faces.Handle(req.Headers["X-Amz-Target"].ToString().Split('.').Last(), await JsonNode.ParseAsync(req.Body)));

        return app;
    }

    /// <summary>
    /// Reads an aws-chunked body: hex size[;chunk-signature=...] CRLF data CRLF, up to the 0 chunk.
    /// </summary>
    static byte[] Unchunk(byte[] body)
    {
        var data = new MemoryStream();
        for (int i = 0; ;)
        {
            int eol = Array.IndexOf(body, (byte)'\n', i);
            int size = Convert.ToInt32(Encoding.ASCII.GetString(body, i, eol - i).Split(';')[0].Trim(), 16);
            if (size == 0)
                return data.ToArray();
            data.Write(body, eol + 1, size);
            i = eol + 1 + size + 2;
        }
    }

    /// <summary>
    /// DateTimes are wall-clock values: written without offset, read ignoring any offset.
    /// </summary>
    class WallClock : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            => DateTimeOffset.Parse(reader.GetString(), CultureInfo.InvariantCulture).DateTime;

        public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            => writer.WriteStringValue(value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
    }

    class Seed
    {
        public string Bucket { get; set; }
        public List<Employee> Employees { get; set; }
        public Dictionary<int, string> Passwords { get; set; }
        public Dictionary<string, string> Objects { get; set; }
        public JsonElement Departments { get; set; }
        public JsonElement Schedules { get; set; }
        public JsonElement Workcenters { get; set; }
        public List<Setting> Settings { get; set; }
    }

    /// <summary>
    /// The fields the server works with; the others are kept and sent back as they came.
    /// </summary>
    class Employee
    {
        public int? UserId { get; set; }
        public string Username { get; set; }
        public string AwsUserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int? EmployeeStatusId { get; set; }
        public List<Photo> EmployeePhotos { get; set; } = new();
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Others { get; set; }
    }

    class Photo
    {
        public int PhotoId { get; set; }
        public int EmployeeId { get; set; }
        public bool IsPrimary { get; set; }
        public string Filename { get; set; }
        public string Url { get; set; }
    }

    class Transaction
    {
        public int TransactionId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public int TransactionTypeId { get; set; }
        public int? LocationId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    class Setting
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    record Login(string Username, string Password);
    record Query(int? EmployeeId, DateTime StartDate, DateTime EndDate, bool ShowOnlyEmployee);
    record TabletLog(string TabletId, DateTime Date, string Description, string Note);
}
