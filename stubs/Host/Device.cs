// Stand-in for the Android tablet running the app: its screen, touch, camera picture and dialogs.
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using ZenvoLix.Server;

namespace ZenvoLix.Host;

/// <summary>
/// The app on a headless device. Start is once per app launch: a second Start in the same process
/// builds a new MauiApp, App and window (with fresh Preferences and SecureStorage), while the app's
/// static state stays as the first run left it. Every action runs on the UI thread and returns once
/// that thread is idle again; work the app started may still be running (use WaitFor).
/// </summary>
public sealed class Device : IDisposable
{
    static readonly UiThread ui = Platform.Ui;
    static readonly MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
    readonly List<AlertArguments> alerts = new();
    MauiApp mauiApp;
    Window window;

    record Item(Element Element, string Line, string Name);

    public static Device Start(int port)
    {
        Platform.Reset();
        App.Host = "localhost";
        App.Port = port;
        Constants.AWSConstants.ServiceUrl = $"https://localhost:{port}";
        Constants.AWSConstants.AccessKeyId = "host-access-key";
        Constants.AWSConstants.SecretAccessKey = "host-secret-key";
        // The tablet has no AWS_CA_BUNDLE; with it, the AWS SDK trusts only that bundle, not this machine's dev certificate.
        Environment.SetEnvironmentVariable("AWS_CA_BUNDLE", null);
        var device = new Device();
        device.Act(device.Create);
        return device;
    }

    void Create()
    {
        mauiApp = MauiProgram.CreateMauiApp();
        var app = mauiApp.Services.GetRequiredService<IApplication>();
        var context = new MauiContext(new DeviceServices(mauiApp.Services, ShowAlert));
        Headless.Give((Element)app, context);
        window = (Window)app.CreateWindow(null);
        Headless.Give(window, context);
    }

    Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        lock (alerts)
            alerts.Add(alert);
        Console.WriteLine(AlertText(alert));
        return alert.Result.Task;
    }

    static string AlertText(AlertArguments a) =>
        Escape($"ALERT {a.Title}: {a.Message}" + (a.Accept == null ? "" : $" [{a.Accept}]") + (a.Cancel == null ? "" : $" [{a.Cancel}]"));

    /// <summary>The topmost pending alert, as Android stacks dialogs.</summary>
    AlertArguments TopAlert
    {
        get { lock (alerts) return alerts.LastOrDefault(); }
    }

    public string Alert => TopAlert is { } a ? AlertText(a) : null;

    public string OpenedUrl => Platform.Browser.OpenedUrl;

    public Page CurrentPage => OnUi(() => Current(window.Page));

    static Page Current(Page page) => page switch
    {
        Shell shell => shell.CurrentPage == null ? shell : Current(shell.CurrentPage),
        FlyoutPage flyout => Current(flyout.IsPresented ? flyout.Flyout : flyout.Detail),
        NavigationPage navigation => Current(navigation.CurrentPage),
        _ => page,
    };

    public T OnUi<T>(Func<T> f) => ui.Run(f);

    void Act(Action action)
    {
        ui.Run(() => { action(); return 0; });
        ui.WaitIdle();
    }

    public string Screen() => OnUi(() =>
    {
        var page = Current(window.Page);
        var lines = new List<string>();
        if (!string.IsNullOrEmpty(page.Title))
            lines.Add(Escape(page.Title));
        lines.AddRange(Items(page).Select(i => i.Line));
        if (Alert is { } alert)
            lines.Add(alert);
        return string.Join(Environment.NewLine, lines);
    });

    /// <summary>The visible texts of the page in visual-tree order: toolbar items first.</summary>
    static List<Item> Items(Page page)
    {
        var items = page.ToolbarItems.Select(t => new Item(t, Escape($"[{t.Text}]"), Escape(t.Text))).ToList();
        string label = null;
        void Walk(Element e)
        {
            if (e is VisualElement { IsVisible: false })
                return;
            string field;
            switch (e)
            {
                case Label l when (l.Text ?? l.FormattedText?.ToString()) is { Length: > 0 } text:
                    items.Add(new Item(l, Escape(text), Escape(text)));
                    label = text;
                    break;
                case Button b:
                    items.Add(new Item(b, Escape($"[{b.Text}]"), Escape(b.Text)));
                    break;
                case InputView input:
                    field = string.IsNullOrEmpty(input.Placeholder) ? label : input.Placeholder;
                    items.Add(new Item(input, Escape($"{field}: {input.Text}"), Escape(field)));
                    break;
                case Picker picker:
                    field = string.IsNullOrEmpty(picker.Title) ? label : picker.Title;
                    items.Add(new Item(picker, Escape($"{field}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "")}"), Escape(field)));
                    break;
                case Image image:
                    var name = image.Source switch
                    {
                        FileImageSource file => file.File,
                        UriImageSource uri => Path.GetFileName(uri.Uri?.AbsolutePath),
                        var source => source?.GetType().Name,
                    };
                    items.Add(new Item(image, Escape($"[image {name}]"), Escape(name)));
                    break;
            }
            foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
                Walk(child);
        }
        Walk(page);
        return items;
    }

    /// <summary>One line per text: newlines as \n, private-use glyphs (icon fonts) as \uXXXX.</summary>
    static string Escape(string s) => s == null ? null : string.Concat(s.Replace("\r", "").Select(c =>
        c == '\n' ? "\\n" : c >= '\ue000' && c <= '\uf8ff' ? $"\\u{(int)c:x4}" : c.ToString()));

    /// <summary>The topmost (last) visible element whose text, one of its lines, or image name is the given text.</summary>
    Item Find(string text, Func<Item, bool> kind)
    {
        text = text.Trim();
        if (text.StartsWith('[') && text.EndsWith(']'))
            text = text[1..^1];
        if (text.StartsWith("image "))
            text = text[6..];
        return Items(Current(window.Page)).LastOrDefault(i => kind(i) && i.Name != null && (i.Name == text || i.Name.Split("\\n").Contains(text)))
            ?? throw new ArgumentException($"\"{text}\" is not on the screen");
    }

    static bool Enabled(Element e)
    {
        for (; e != null; e = e.Parent)
            if (e is VisualElement { IsEnabled: false } || e is MenuItem { IsEnabled: false })
                return false;
        return true;
    }

    public void Tap(string text) => Act(() =>
    {
        var item = Find(text, i => i.Element is not (InputView or Picker));
        if (!Enabled(item.Element))
        {
            Console.WriteLine($"[tap] \"{text}\" is disabled");
            return;
        }
        if (item.Element is Button button)
        {
            ((IButtonController)button).SendClicked();
            return;
        }
        if (item.Element is ToolbarItem toolbarItem)
        {
            ((IMenuItemController)toolbarItem).Activate();
            return;
        }
        // A real touch lands on the view under the finger; this instead walks up to the nearest
        // ancestor with a TapGestureRecognizer and fires its first one once, whatever its
        // NumberOfTapsRequired.
        for (var e = item.Element; e != null; e = e.Parent)
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap)
            {
                // The position callback returns null, so TappedEventArgs.GetPosition gives null
                // here, whereas on a device it gives the touch point.
                sendTapped.Invoke(tap, [view, (Func<IElement, Point?>)(_ => null)]);
                return;
            }
        Console.WriteLine($"[tap] \"{text}\" takes no taps");
    });

    /// <summary>
    /// The whole text is set in one step, so TextChanged fires once instead of once per keystroke,
    /// and Completed is never raised.
    /// </summary>
    public void Type(string field, string text) => Act(() =>
        ((InputView)Find(field, i => i.Element is InputView).Element).Text = text);

    public void Pick(string field, string item) => Act(() =>
    {
        var picker = (Picker)Find(field, i => i.Element is Picker).Element;
        var index = picker.Items.IndexOf(item);
        // The index is set directly, and no picker dialog opens as it would on a device.
        picker.SelectedIndex = index >= 0 ? index : throw new ArgumentException($"\"{item}\" is not in {field}");
    });

    public void PickDate(DateTime date) => Act(() =>
    {
        var calendar = FindVisible<Syncfusion.Maui.Calendar.SfCalendar>(Current(window.Page)) ?? throw new ArgumentException("No calendar on the screen");
        calendar.SelectedDateRange = new Syncfusion.Maui.Calendar.CalendarDateRange(date.Date, date.Date);
    });

    static T FindVisible<T>(Element e) where T : class =>
        e is VisualElement { IsVisible: false } ? null
        : e as T ?? ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().Select(FindVisible<T>).FirstOrDefault(x => x != null);

    /// <summary>The picture the cameras see: a path, or a file name beside the server stand-in.</summary>
    public void Camera(string file)
    {
        var beside = Path.Combine(Path.GetDirectoryName(typeof(StubServer).Assembly.Location), file);
        // The cameras' TakePhotoAsync then returns this file's bytes instead of a live frame.
        global::Camera.MAUI.CameraView.PictureFile = File.Exists(file) ? Path.GetFullPath(file)
            : File.Exists(beside) ? beside : throw new FileNotFoundException("No such picture", file);
    }

    public void Answer(string button) => Act(() =>
    {
        var alert = TopAlert;
        if (alert == null || alert.Accept != button && alert.Cancel != button)
            throw new ArgumentException($"No alert button \"{button}\"");
        Answer(alert, alert.Accept == button);
    });

    void Answer(AlertArguments alert, bool result)
    {
        lock (alerts)
            alerts.Remove(alert);
        alert.SetResult(result);
    }

    /// <summary>Android's back button: closes an alert, else the pages handle it (pop, close the flyout).</summary>
    public void Back() => Act(() =>
    {
        if (TopAlert is { } alert)
            Answer(alert, false);
        else if (!window.Page.SendBackButtonPressed())
            Console.WriteLine("[back] nothing to go back to");
    });

    public void Menu() => Act(() =>
    {
        if (window.Page is FlyoutPage flyout)
            flyout.IsPresented = !flyout.IsPresented;
    });

    public bool WaitFor(string text, double seconds = 10)
    {
        for (var end = DateTime.UtcNow.AddSeconds(seconds); ; Thread.Sleep(100))
        {
            if (Screen().Contains(text))
                return true;
            if (DateTime.UtcNow > end)
                return false;
        }
    }

    public void Dispose() => Act(() =>
    {
        ((IWindow)window).Destroying();
        mauiApp.Dispose();
    });
}
