// Stand-in for the Android device's platform services: one UI thread, app info, storage and a browser.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;

namespace ZenvoLix.Host;

/// <summary>
/// The one UI thread: runs posted work in order and is its own SynchronizationContext, so the
/// app's async continuations come back to it.
/// </summary>
sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pending;

    public UiThread()
    {
        thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception e) { Console.WriteLine($"[crash] {e}"); }
                Interlocked.Decrement(ref pending);
            }
        }) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pending);
        queue.Add(() => d(state));
    }

    public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return 0; });

    public override SynchronizationContext CreateCopy() => this;

    public bool Dispatch(Action action) { Post(_ => action(), null); return true; }

    public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }

    public IDispatcherTimer CreateTimer() => new UiTimer(this);

    public IDispatcher GetForCurrentThread() => this;

    /// <summary>Runs f on the UI thread and returns its result (or throws its exception).</summary>
    public T Run<T>(Func<T> f)
    {
        if (!IsDispatchRequired)
            return f();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() => { try { done.SetResult(f()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>Returns once nothing has been queued or running for 30 ms (5 s at most).</summary>
    public void WaitIdle()
    {
        for (int quiet = 0, n = 0; quiet < 3 && n < 500; n++)
        {
            Thread.Sleep(10);
            quiet = Volatile.Read(ref pending) == 0 ? quiet + 1 : 0;
        }
    }
}

sealed class UiTimer(UiThread ui) : IDispatcherTimer
{
    Timer timer;
    int generation;

    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => timer != null;
    public event EventHandler Tick;

    public void Start()
    {
        Stop();
        var started = generation;
        timer = new Timer(_ => ui.Dispatch(() =>
        {
            if (started != generation)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        generation++;
        timer?.Dispose();
        timer = null;
    }
}

sealed class DeviceAppInfo(Assembly app) : IAppInfo
{
    public string PackageName => app.GetName().Name;
    public string Name => app.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? PackageName;
    public string VersionString => app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0];
    public Version Version => app.GetName().Version;
    public string BuildString => Version.ToString();
    /// <summary>
    /// Only prints a line, where MAUI on Android opens the app's system settings page.
    /// </summary>
    public void ShowSettingsUI() => Console.WriteLine("[settings]");
    /// <summary>
    /// The theme is fixed at Light, where MAUI reports the device's current setting.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>
/// Values live only in this process's memory, so they do not survive a restart as Android's shared
/// preferences do.
/// </summary>
sealed class MemoryPreferences : IPreferences
{
    public readonly ConcurrentDictionary<(string, string), object> Values = new();

    public bool ContainsKey(string key, string sharedName) => Values.ContainsKey((sharedName, key));
    public void Remove(string key, string sharedName) => Values.TryRemove((sharedName, key), out _);

    public void Clear(string sharedName)
    {
        foreach (var k in Values.Keys.Where(k => k.Item1 == sharedName))
            Values.TryRemove(k, out _);
    }

    public void Set<T>(string key, T value, string sharedName)
    {
        if (value == null)
            Remove(key, sharedName);
        else
            Values[(sharedName, key)] = value;
    }

    public T Get<T>(string key, T defaultValue, string sharedName) =>
        Values.TryGetValue((sharedName, key), out var v) && v is T t ? t : defaultValue;
}

sealed class MemorySecureStorage : ISecureStorage
{
    readonly ConcurrentDictionary<string, string> values = new();

    public Task<string> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var v) ? v : null);
    /// <summary>
    /// Keeps values in memory only and unencrypted, and accepts a null key or value, which MAUI's
    /// SecureStorage rejects with ArgumentNullException.
    /// </summary>
    public Task SetAsync(string key, string value) { values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => values.TryRemove(key, out _);
    public void RemoveAll() => values.Clear();
}

sealed class ConsoleBrowser : IBrowser
{
    public string OpenedUrl;

    /// <summary>
    /// Opens nothing and reports success for every URI, whereas MAUI launches the device's browser.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        OpenedUrl = uri.OriginalString;
        Console.WriteLine($"[browser] {OpenedUrl}");
        return Task.FromResult(true);
    }
}

/// <summary>Named font sizes (FontSize="Medium"), in points of the tablet's type scale.</summary>
sealed class FontSizes : IFontNamedSizeService
{
    /// <summary>
    /// Sizes are fixed numbers for every element type, and useOldSizes is ignored.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Caption => 12,
        NamedSize.Body or NamedSize.Subtitle => 16,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Header => 96,
        _ => 14,
    };
}

/// <summary>Installs the services once per process; Reset gives a fresh install's stored state.</summary>
static class Platform
{
    public static readonly UiThread Ui = new();
    public static readonly ConsoleBrowser Browser = new();
    static readonly MemoryPreferences preferences = new();
    static readonly MemorySecureStorage secureStorage = new();

    static Platform()
    {
        DispatcherProvider.SetCurrent(Ui);
        DependencyService.Register<IFontNamedSizeService, FontSizes>();
        SetInternal(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => !Ui.IsDispatchRequired), (Action<Action>)(a => Ui.Dispatch(a)));
        SetInternal(typeof(AppInfo), "SetCurrent", new DeviceAppInfo(typeof(MauiProgram).Assembly));
        SetInternal(typeof(Preferences), "SetDefault", preferences);
        SetInternal(typeof(SecureStorage), "SetDefault", secureStorage);
        SetInternal(typeof(Microsoft.Maui.ApplicationModel.Browser), "SetDefault", Browser);
    }

    public static void Reset()
    {
        preferences.Values.Clear();
        secureStorage.RemoveAll();
        Browser.OpenedUrl = null;
    }

    static void SetInternal(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
}
