using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Syncfusion.Maui.Calendar;
using ZenvoLix.API;
using ZenvoLix.API.Requests;
using ZenvoLix.API.Responses;
using ZenvoLix.Behaviors;
using ZenvoLix.Helpers;
using ZenvoLix.Interfaces;
using ZenvoLix.Models;
using ZenvoLix.Views;

namespace ZenvoLix.Tests;

/// <summary>
/// The public calls and the rules under them that need the device: the status mapping, the week
/// ranges and the week picker.
/// </summary>
[Collection("kiosk")]
public class CallTests
{
    private readonly Kiosk kiosk;

    public CallTests(Kiosk kiosk)
    {
        this.kiosk = kiosk;
    }

    /// <summary>
    /// A request whose reply is chosen by the test. GetUriBuilder keeps what the base builder sets
    /// but swaps in the echo server's port and the path echo. The echo route reads Status and Body
    /// from the posted JSON, so it relies on ApiRequest posting these properties under those names.
    /// </summary>
    class Echo(int port, int status, string body) : ApiRequest<AppSetting>
    {
        public int Status => status;
        public string Body => body;

        protected override HttpMethod GetHttpMethod() => HttpMethod.Post;

        protected override UriBuilder GetUriBuilder()
        {
            var builder = base.GetUriBuilder();
            builder.Port = port;
            builder.Path = "echo";
            return builder;
        }
    }

    [Fact]
    public async Task LogSettingAndServerTimeComeFromTheServer()
    {
        kiosk.Fresh();

        var log = await new LoggingHelper().AddTabletLog("admin", "Front", DateTime.Now, "test", "note");
        var setting = await new SettingsHelper().GetAppSetting("TAAppVersion");
        // MinValue is set before the call, so a result within five seconds of now cannot be this
        // leftover value.
        App.TORRONIXServerTime.CurrentDateTime = DateTime.MinValue;
        var time = await new TimeZoneHelper().GetServerTime();

        Assert.Equal((HttpStatusCode.OK, false), (log.StatusCode, log.IsError));
        Assert.Equal("1.1", setting.Value);
        Assert.True(Math.Abs((time - DateTime.Now).TotalSeconds) < 5, time.ToString("O"));
    }

    [Fact]
    public void PermissionRequestsOnlyLogThatThePlatformHasNone()
    {
        var device = kiosk.Fresh();
        var console = Console.Out;
        var output = new StringWriter();
        // A synchronized writer takes output from any thread while the test waits. The original
        // writer is restored in finally, so an exception from OnUi does not leave later tests
        // writing into this buffer.
        Console.SetOut(TextWriter.Synchronized(output));
        try
        {
            device.OnUi(() => { PermissionHelper.RequestPermissions(); return 0; });
            // Gives output written after OnUi returns half a second to arrive before the buffer is
            // read.
            Thread.Sleep(500);
        }
        finally
        {
            Console.SetOut(console);
        }

        var written = output.ToString();
        // Split yields one more piece than there are matches. Three occurrences give four pieces,
        // hence the minus one.
        Assert.Equal(3, written.Split("NotImplementedInReferenceAssemblyException:").Length - 1);
        Assert.DoesNotContain("[crash]", written);
    }

    [Fact]
    public void ServicesAreTheOnesMauiProgramRegistered()
    {
        var device = kiosk.Fresh();

        Assert.IsType<Droid.BackgroundTimerPlatform>(ServiceHelper.GetService<IBackgroundTimerPlatform>());
        Assert.IsType<Home>(device.OnUi(() => ServiceHelper.GetService<Home>()));
    }

    [Fact]
    public async Task StatusCodesMapToContentOrErrorsAndErrorsAreShown()
    {
        var device = kiosk.Fresh();
        var port = Kiosk.FreePort();
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(port, o => o.UseHttps()));
        await using var server = builder.Build();
        // Answers with the Body text as application/json and the Status number as the HTTP status
        // code, both taken from the posted request.
        server.MapPost("/echo", async (HttpRequest request) =>
        {
            var asked = await JsonDocument.ParseAsync(request.Body);
            return Results.Content(asked.RootElement.GetProperty("Body").GetString(), "application/json", null, asked.RootElement.GetProperty("Status").GetInt32());
        });
        await server.StartAsync();
        Task<StatusResponse<AppSetting>> Send(int status, string body) => new Echo(port, status, body).Dispatch();

        // The same AppSetting comes out whether the JSON is wrapped in data or sent bare, so the
        // response reader must accept both shapes.
        var data = await Send(200, """{"data":{"name":"a","value":"wrapped"}}""");
        var bare = await Send(200, """{"name":"a","value":"bare"}""");
        Assert.Equal((HttpStatusCode.OK, false, "wrapped"), (data.StatusCode, data.IsError, data.Content.Value));
        Assert.Equal("bare", bare.Content.Value);
        Assert.Null(device.Alert);

        // For 400 and 403 the message is the body's errorMessage; for an empty 401 or 500 body it
        // is a fixed text. Each error must also raise an alert, and answering it clears the way
        // for the next one.
        foreach (var (status, body, message) in new[]
        {
            (400, """{"errorMessage":"User name is required."}""", "User name is required."),
            (401, "", "User login has expired or is invalid."),
            (500, "", "An Internal error has occurred"),
            (403, """{"errorMessage":"Forbidden."}""", "Forbidden."),
        })
        {
            var error = await Send(status, body);
            Assert.Equal(((HttpStatusCode)status, true, message), (error.StatusCode, error.IsError, error.Message));
            Assert.True(SpinWait.SpinUntil(() => device.Alert == $"ALERT Error: {message} [ok]", 5000), device.Alert);
            device.Answer("ok");
        }

        // With the server stopped, the connection fails. It is reported as status 500 with the
        // socket error in Message and, unlike the HTTP errors above, shows no alert.
        await server.StopAsync();
        var down = await Send(200, "{}");
        Assert.Equal((HttpStatusCode.InternalServerError, true), (down.StatusCode, down.IsError));
        Assert.Contains("Connection refused", down.Message);
        Assert.Null(device.Alert);
    }

    [Fact]
    public void WeeksRunSundayToSaturdayForPunchesAndToTheNextSundayForReports()
    {
        var device = kiosk.Fresh();
        // The pages are built with App.User set to the employee whose username is admin.
        App.User = new EmployeeHelper().GetEmployees().GetAwaiter().GetResult().Single(e => e.username == "admin");

        DateTime[] Weeks(DateTime date) => device.OnUi(() =>
        {
            var punches = new TransactionsPage { CurrentDate = date };
            var reports = new TimeReports { CurrentDate = date };
            return new[] { punches.WeekStart.Date, punches.WeekEnd.Date, reports.WeekStart.Date, reports.WeekEnd.Date };
        });

        // Worked example: 16 Dec 2026 is a Wednesday, so both weeks start on Sunday the 13th. The
        // punches week ends on Saturday the 19th and the reports week on Sunday the 20th. 20 Dec
        // is itself a Sunday, so it starts a week of its own.
        Assert.Equal(new DateTime[] { new(2026, 12, 13), new(2026, 12, 19), new(2026, 12, 13), new(2026, 12, 20) }, Weeks(new DateTime(2026, 12, 16, 10, 0, 0)));
        Assert.Equal(new DateTime[] { new(2026, 12, 20), new(2026, 12, 26), new(2026, 12, 20), new(2026, 12, 27) }, Weeks(new DateTime(2026, 12, 20, 10, 0, 0)));
    }

    [Fact]
    public void WeekPickerWidensRangesToWholeWeeks()
    {
        var device = kiosk.Fresh();

        (DateTime?, DateTime?) Pick(DateTime start, DateTime? end) => device.OnUi(() =>
        {
            var calendar = new SfCalendar();
            // The behavior is attached before SelectedDateRange is set, so the widening applies to
            // that assignment, and the read-back shows the changed range.
            calendar.Behaviors.Add(new PickByWeek());
            calendar.SelectedDateRange = new CalendarDateRange(start, end);
            return (calendar.SelectedDateRange.StartDate, calendar.SelectedDateRange.EndDate);
        });

        // Worked cases: 16 to 17 Dec lies within 13 to 19 Dec. A reversed pick from 22 to 14 Dec
        // spans the weeks of both ends, 13 to 26 Dec. A Sunday start with no end, 13 Dec, gives
        // its own week.
        Assert.Equal((new DateTime(2026, 12, 13), new DateTime(2026, 12, 19)), Pick(new(2026, 12, 16), new DateTime(2026, 12, 17)));
        Assert.Equal((new DateTime(2026, 12, 13), new DateTime(2026, 12, 26)), Pick(new(2026, 12, 22), new DateTime(2026, 12, 14)));
        Assert.Equal((new DateTime(2026, 12, 13), new DateTime(2026, 12, 19)), Pick(new(2026, 12, 13), null));
    }
}
