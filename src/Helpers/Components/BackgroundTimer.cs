using ZenvoLix.Interfaces;

namespace ZenvoLix.Helpers.Components;

/// <summary>
/// A named timer run by the platform (on Android a service), which keeps ticking while the app is
/// in the background. Tick carries the time elapsed since the last Reset.
/// </summary>
public class BackgroundTimer
{
    static readonly Dictionary<string, BackgroundTimer> Timers = new Dictionary<string, BackgroundTimer>();

    private readonly IBackgroundTimerPlatform platform;
    private readonly string name;
    private readonly int periodMs;

    public event EventHandler<TimeSpan> Tick;

    public BackgroundTimer(IBackgroundTimerPlatform platform, string name, int periodMs)
    {
        this.platform = platform;
        this.name = name;
        this.periodMs = periodMs;
        lock (Timers)
        {
            Timers[name] = this;
        }
    }

    public void Start() => platform.StartTimer(name, periodMs);

    public void Stop() => platform.StopTimer(name);

    public void Reset() => platform.Reset(name);

    /// <summary>
    /// Called by the platform's service with the elapsed time of the timer of that name; Tick is
    /// raised on the main thread.
    /// </summary>
    public static void Report(string name, TimeSpan elapsed)
    {
        BackgroundTimer timer;
        lock (Timers)
        {
            Timers.TryGetValue(name, out timer);
        }
        if (timer != null)
        {
            MainThread.BeginInvokeOnMainThread(() => timer.Tick?.Invoke(timer, elapsed));
        }
    }
}
