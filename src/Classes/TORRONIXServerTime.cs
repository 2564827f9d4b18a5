using ZenvoLix.Helpers.Components;
using ZenvoLix.Helpers;
using SkiaSharp;
using ZenvoLix.Interfaces;

namespace ZenvoLix.Classes;
/// <summary>
/// Keeps a running clock anchored to the last server time, adding elapsed time on each one-second
/// tick and re-reading the server time every five minutes.
/// </summary>
public class TORRONIXServerTime
{
    static TimeZoneHelper TimeZoneHelper = new TimeZoneHelper();

    private DateTime _serverTime;
    private BackgroundTimer _timer;
    private BackgroundTimer _trueUpTimer;

    public event EventHandler<DateTime> Tick;

    public DateTime CurrentDateTime { get; set; }

    public TORRONIXServerTime(IBackgroundTimerPlatform platform)
    {
        _timer = new BackgroundTimer(platform,"TORRONIXServerTime", 1000);
        _timer.Tick += OnTimerTick;

        _trueUpTimer = new BackgroundTimer(platform, "TORRONIXResetTimer", 300000); // 5 minute.
        _trueUpTimer.Tick += StartTrueUpTimer;

        // Fetches the server time at once so ticks have a base before the first five-minute
        // true-up.
        StartTrueUpTimer(null, TimeSpan.Zero);
    }

    private async Task TrueUpToServer()
    {
        // Ticks go on adding elapsed time to the old server value until this assignment lands.
        _serverTime = await TimeZoneHelper.GetServerTimeString();
    }

    /// <summary>
    /// Restarting both timers once the server time has landed sets elapsed back to zero, so each
    /// tick measures time since the latest true-up.
    /// </summary>
    public async void StartTrueUpTimer(object sender, TimeSpan elapsed)
    {
        await TrueUpToServer();
        _trueUpTimer.Stop();
        _trueUpTimer.Reset();
        _trueUpTimer.Start();

        _timer.Stop();
        _timer.Reset();
        _timer.Start();
    }

    private void OnTimerTick(object sender, TimeSpan elapsed)
    {
        // Elapsed counts from the last reset; for example, a server time of 08:00:00 plus 90 s
        // elapsed gives 08:01:30.
        CurrentDateTime = _serverTime + elapsed;
        Tick?.Invoke(this, CurrentDateTime);
    }
}
