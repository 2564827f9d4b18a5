using System.Globalization;
using System.Text.RegularExpressions;
using ZenvoLix.Helpers;
using ZenvoLix.Models;
using ZenvoLix.Views;

namespace ZenvoLix.Tests;

/// <summary>
/// One test a job, run from the kiosk through the device and server stand-ins.
/// </summary>
[Collection("kiosk")]
public class JobTests
{
    private readonly Kiosk kiosk;

    public JobTests(Kiosk kiosk)
    {
        this.kiosk = kiosk;
    }

    [Fact]
    public void KioskClockShowsServerTimeAnHourBackAndTicks()
    {
        var device = kiosk.Fresh();

        // Takes the first screen line that is exactly a time in hh:mm:ss form.
        var shown = Regex.Match(device.Screen(), @"^\d\d:\d\d:\d\d$", RegexOptions.Multiline).Value;
        var expected = DateTime.Now.AddHours(-1);
        var clock = DateTime.ParseExact(shown, "hh:mm:ss", CultureInfo.InvariantCulture);

        // The clock must show one hour before local time. Taking the remainder by 12 hours lets a
        // 12-hour reading match either half of the day: at 16:00 local, the expected 15:00 and a
        // shown 03:00:00 differ by exactly 12 hours, which leaves 0.
        Assert.True(Math.Abs((clock.TimeOfDay - expected.TimeOfDay).TotalSeconds % (12 * 3600)) < 5, shown);
        // The shown time must change within five seconds, so the clock is ticking.
        Assert.True(SpinWait.SpinUntil(() => !device.Screen().Contains(shown), 5000), shown);
    }

    [Fact]
    public void NewerVersionOffersTheStorePage()
    {
        // Startup runs under de-DE, whose decimal separator is a comma, while the alert is still
        // expected to name version 1.1. The culture is reset in finally for later tests.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        Host.Device device;
        try
        {
            device = kiosk.Fresh(keepVersionAlert: true);
        }
        finally
        {
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        Assert.Contains("1.1 of the app is available", device.Alert);
        // Answering Update now! must open a URL carrying the app's id and leave UpdateApp as the
        // current page.
        device.Answer("Update now!");

        Assert.True(SpinWait.SpinUntil(() => device.OpenedUrl != null, 5000));
        Assert.Contains("id=com.bravario.zenvolix", device.OpenedUrl);
        Assert.IsType<UpdateApp>(device.CurrentPage);
    }

    [Fact]
    public async Task ClockInOutByFacePunchesInThenOut()
    {
        var device = kiosk.Fresh();
        // The first tap has no picture set and the second names a file that does not exist.
        // Neither may punch, because the punch list checked at the end must hold exactly one In
        // and one Out.
        device.Tap("Clock In/Out");
        Camera.MAUI.CameraView.PictureFile = "no such picture.jpg";
        device.Tap("Clock In/Out");

        // Feeds worker.jpg to the camera, so the third tap is matched to the worker and punches
        // In.
        device.Camera("worker.jpg");
        device.Tap("Clock In/Out");
        Assert.True(device.WaitFor("Done"), device.Screen());
        Assert.Contains("worker", device.Screen());
        Assert.Contains("In", device.Screen());
        device.Tap("Done");
        // Kiosk.Face does the tap-and-picture step in one call; the second punch of the day must
        // be an Out.
        Kiosk.Face(device, "Clock In/Out", "worker.jpg");
        Assert.True(device.WaitFor("Out"), device.Screen());

        var today = DateTime.Now.Date;
        // Employee 2's punches for today are the ones the two face checks above made.
        var punches = await new TransactionHelper().GetEmployeeTransactions(2, today, today.AddDays(1));
        Assert.Equal(new[] { TransactionTypes.In, TransactionTypes.Out }, punches.OrderBy(t => t.TransactionDateTime).Select(t => t.TransactionTypeId));
    }

    [Fact]
    public void UnknownFaceIsRefusedAfterFiveTries()
    {
        var device = kiosk.Fresh();

        Kiosk.Face(device, "Clock In/Out", "stranger.jpg");

        // The 20 passed to WaitFor widens the wait, since the refusal comes only after the
        // repeated tries the test name counts.
        Assert.True(device.WaitFor("Unable to reconize user", 20), device.Screen());
    }

    [Fact]
    public void LoginByFaceOpensTheMenuAndCancelClosesTheOverlay()
    {
        var device = kiosk.Fresh();
        // Tapping LogIn opens an overlay whose screen text contains Cancelar, and tapping Cancel
        // must remove it.
        device.Tap("LogIn");
        Assert.Contains("Cancelar", device.Screen());
        device.Tap("Cancel");
        Assert.DoesNotContain("Cancelar", device.Screen());

        Kiosk.Face(device, "LogIn", "admin.jpg");

        // Signing in replaces the main page with an AppFlyout. The page is read through OnUi and
        // polled for up to ten seconds.
        Assert.True(SpinWait.SpinUntil(() => device.OnUi(() => Application.Current.MainPage) is AppFlyout, 10000), device.Screen());
        Assert.Equal("admin", App.User.username);
    }

    /// <summary>
    /// Signs the seeded admin in by face and opens a page of the menu.
    /// </summary>
    private static Host.Device SignedIn(Host.Device device, string menuItem = null)
    {
        Kiosk.Face(device, "LogIn", "admin.jpg");
        // The punches page is the first page after sign-in, and the menu is opened only once it
        // has appeared.
        Assert.True(SpinWait.SpinUntil(() => device.CurrentPage is TransactionsPage, 10000), device.Screen());
        if (menuItem != null)
        {
            device.Menu();
            device.Tap(menuItem);
        }
        return device;
    }

    [Fact]
    public void MenuListsThePagesAndOpensTheChosenOne()
    {
        var device = SignedIn(kiosk.Fresh());

        device.Menu();
        Assert.Contains("Time Reports", device.Screen());
        device.Tap("Employees");

        Assert.IsType<Employees>(device.CurrentPage);
        // The chosen page opens inside a NavigationPage that becomes the flyout's Detail.
        Assert.IsType<NavigationPage>(device.OnUi(() => ((FlyoutPage)Application.Current.MainPage).Detail));
    }

    [Fact]
    public async Task TransactionsShowTodayThenThePickedWeek()
    {
        var device = kiosk.Fresh();
        var helper = new TransactionHelper();
        var now = DateTime.Now;
        // One punch now and one on 4 Nov 2026, both for employee 1. The page must show today's
        // punch first and the November one only after that week is picked.
        await helper.AddTransaction(1, TransactionTypes.In, now);
        await helper.AddTransaction(1, TransactionTypes.Out, new DateTime(2026, 11, 4, 10, 0, 0));

        SignedIn(device);
        // Times appear one hour earlier than they were stored, the same offset the kiosk clock
        // shows, so the 10:00 punch is looked for at 09:00.
        Assert.True(device.WaitFor(now.AddHours(-1).ToString()), device.Screen());
        // Taps the week label by its current text, read from the page's weekChosenString.
        device.Tap(device.OnUi(() => ((TransactionsPage)device.CurrentPage).weekChosenString));
        device.PickDate(new DateTime(2026, 11, 4));

        Assert.True(device.WaitFor(new DateTime(2026, 11, 4, 9, 0, 0).ToString()), device.Screen());
        // 4 Nov 2026 is a Wednesday, so the picked week runs from Sunday 1 Nov to Saturday 7 Nov.
        Assert.Contains($"{new DateTime(2026, 11, 1).ToShortDateString()} - {new DateTime(2026, 11, 7).ToShortDateString()}", device.Screen());
        Assert.DoesNotContain(now.AddHours(-1).ToString(), device.Screen());
    }

    [Fact]
    public async Task TimeReportsTotalThePickedWeek()
    {
        var device = kiosk.Fresh();
        var helper = new TransactionHelper();
        // Wednesday 7 Oct from 8:00 to 12:30 is 270 minutes and Friday 9 Oct from 8:00 to 9:00 is
        // 60, so the week must total 330.
        await helper.AddTransaction(1, TransactionTypes.In, new DateTime(2026, 10, 7, 8, 0, 0));
        await helper.AddTransaction(1, TransactionTypes.Out, new DateTime(2026, 10, 7, 12, 30, 0));
        await helper.AddTransaction(1, TransactionTypes.In, new DateTime(2026, 10, 9, 8, 0, 0));
        await helper.AddTransaction(1, TransactionTypes.Out, new DateTime(2026, 10, 9, 9, 0, 0));

        SignedIn(device, "Time Reports");
        device.Tap(device.OnUi(() => ((TimeReports)device.CurrentPage).weekChosenString));
        device.PickDate(new DateTime(2026, 10, 7));

        Assert.True(device.WaitFor("330"), device.Screen());
        // The report week for 7 Oct runs from Sunday 4 Oct to the next Sunday, 11 Oct.
        Assert.Contains($"{new DateTime(2026, 10, 4).ToShortDateString()} - {new DateTime(2026, 10, 11).ToShortDateString()}", device.Screen());
        Assert.Contains("Total Time", device.Screen());
    }

    [Fact]
    public void EmployeesListSearchOpenAndCreate()
    {
        var device = SignedIn(kiosk.Fresh(), "Employees");
        Assert.True(device.WaitFor("newhire"), device.Screen());

        // Search ignores case: WOR still lists worker, whom the next tap opens, and drops newhire.
        device.Type("Search", "WOR");
        Assert.DoesNotContain("newhire", device.Screen());
        device.Tap("worker");
        Assert.Equal("worker", Assert.IsType<EmployeeEdit>(device.CurrentPage).Employee.username);
        device.Back();
        device.Tap("Create");

        // A new employee has no userId until the server assigns one.
        Assert.Null(Assert.IsType<EmployeeEdit>(device.CurrentPage).Employee.userId);
    }

    [Fact]
    public async Task EmployeeEditSavesCreatesAndShowsTheServersError()
    {
        var device = SignedIn(kiosk.Fresh(), "Employees");
        Assert.True(device.WaitFor("newhire"), device.Screen());
        device.Tap("newhire");
        Assert.True(device.WaitFor("Category: Crew"), device.Screen());
        Assert.Contains("Edit Nina Newhire", device.Screen());

        // The category change must be saved and lead back to the Employees list.
        device.Type("Category", "Night");
        device.Tap("Save");
        Assert.True(SpinWait.SpinUntil(() => device.CurrentPage is Employees, 5000), device.Screen());
        // This Create has no user name, so the server's 400 errorMessage must appear as an alert.
        // The retry then gives nia and an Aws User Id that contains a space.
        device.Tap("Create");
        device.Type("Aws User Id", "nobody");
        device.Tap("Create");
        Assert.True(device.WaitFor("ALERT Error: User name is required."), device.Screen());
        device.Answer("ok");
        device.Tap("Create");
        device.Type("User Name", "nia");
        device.Type("Aws User Id", "Nia Lee");
        device.Tap("Create");

        Assert.True(device.WaitFor("nia"), device.Screen());
        var employees = await new EmployeeHelper().GetEmployees();
        Assert.Equal("Night", employees.Single(e => e.username == "newhire").category);
        // The space in Nia Lee is gone from the stored awsUserId, and a user with that id must
        // exist in the face collection.
        Assert.Equal("NiaLee", employees.Single(e => e.username == "nia").awsUserId);
        Assert.Contains(await new AWSHelper().ListUsersInCollection(), user => user.UserId == "NiaLee");
    }

    /// <summary>
    /// Opens the edit page of the seeded worker, who has one photo and one face.
    /// </summary>
    private Host.Device WorkerEdit()
    {
        var device = SignedIn(kiosk.Fresh(), "Employees");
        Assert.True(device.WaitFor("worker"), device.Screen());
        device.Tap("worker");
        // The photo is shown as an image entry named after its file.
        Assert.True(device.WaitFor("[image worker-1.jpeg]"), device.Screen());
        return device;
    }

    [Fact]
    public async Task PhotoPopupCancelsOrDeletesThePhotoAndItsFaces()
    {
        var device = WorkerEdit();
        var page = (EmployeeEdit)device.CurrentPage;
        // Photo URLs carry X-Amz- query parameters, the form of a pre-signed S3 URL.
        Assert.Contains("X-Amz-", page.Employee.employeePhotos[0].url);

        // Tapping the photo opens a popup with Delete, and Cancel closes it without deleting
        // anything.
        device.Tap("worker-1.jpeg");
        Assert.Contains("[Delete]", device.Screen());
        device.Tap("Cancel");
        Assert.DoesNotContain("[Delete]", device.Screen());
        device.Tap("worker-1.jpeg");
        device.Tap("Delete");

        // Delete must remove the photo from the employee and the worker's face from the
        // collection.
        Assert.True(SpinWait.SpinUntil(() => !device.Screen().Contains("worker-1.jpeg"), 10000), device.Screen());
        Assert.Empty((await new EmployeeHelper().GetEmployees()).Single(e => e.username == "worker").employeePhotos);
        Assert.Empty((await new AWSHelper().ListUserFaces("worker")).Faces);
    }

    [Fact]
    public async Task EnrolmentReplacesThePhotosWithThreeNewFaces()
    {
        var device = WorkerEdit();
        device.Tap("\\uf055");
        Assert.IsType<EmployeePhotoCapture>(device.CurrentPage);
        // The first visit to the capture page is left by tapping LogIn, which must return to the
        // edit page. The second visit feeds stranger.jpg and shoots with Smile!.
        device.Tap("LogIn");
        Assert.IsType<EmployeeEdit>(device.CurrentPage);
        device.Tap("\\uf055");
        device.Camera("stranger.jpg");
        device.Tap("Smile!");

        // Up to 30 seconds for enrolment. Afterwards the worker has exactly three photos, none of
        // them the old worker-1.jpeg, and each photo file is one face's ExternalImageId. The
        // collection still holds only admin and worker.
        Assert.True(SpinWait.SpinUntil(() => device.CurrentPage is EmployeeEdit, 30000), device.Screen());
        var photos = (await new EmployeeHelper().GetEmployees()).Single(e => e.username == "worker").employeePhotos;
        var faces = (await new AWSHelper().ListUserFaces("worker")).Faces;
        Assert.Equal(3, photos.Count);
        Assert.DoesNotContain(photos, photo => photo.filename == "worker-1.jpeg");
        Assert.Equal(photos.Select(p => p.filename).Order(), faces.Select(f => f.ExternalImageId).Order());
        Assert.Equal(new[] { "admin", "worker" }, (await new AWSHelper().ListUsersInCollection()).Select(user => user.UserId).Order());
    }

    [Fact]
    public void FacialDataShowsTheEmployeesFacesAndTheCollection()
    {
        var device = WorkerEdit();

        device.Tap("\\uf059");

        Assert.True(device.WaitFor("All AWS Users"), device.Screen());
        Assert.Contains("Edit Will Worker", device.Screen());
        // The worker's face is listed under Faces For User by its photo file name.
        Assert.Matches("Faces For User:.*worker-1.jpeg", device.Screen());
    }

    [Fact]
    public async Task PunchChoiceFollowsTheNewestInOrOutOfTheDay()
    {
        var device = kiosk.Fresh();
        var helper = new TransactionHelper();
        var now = App.TORRONIXServerTime.CurrentDateTime;
        // Three punches today at a quarter, a half and three quarters of the time since midnight
        // on the app's server clock. At 16:00 these are an Out at 04:00, an In at 08:00 and a
        // MiscStart at 12:00. The newest In or Out is the In, so the face punch must be an Out,
        // and the later MiscStart must not change that.
        var earlier = (int part) => now.Date.AddTicks((now - now.Date).Ticks * part / 4);
        await helper.AddTransaction(2, TransactionTypes.Out, earlier(1));
        await helper.AddTransaction(2, TransactionTypes.In, earlier(2));
        await helper.AddTransaction(2, TransactionTypes.MiscStart, earlier(3));

        Kiosk.Face(device, "Clock In/Out", "worker.jpg");
        Assert.True(device.WaitFor("Done"), device.Screen());

        var punches = await helper.GetEmployeeTransactions(2, now.Date, now.Date.AddDays(1));
        Assert.Equal(TransactionTypes.Out, punches.OrderBy(t => t.TransactionDateTime).Last().TransactionTypeId);
    }
}
