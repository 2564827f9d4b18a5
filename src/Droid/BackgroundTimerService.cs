/*
 * Keeps one stopwatch and one optional System.Threading.Timer for each name, in a dictionary that
 * every command locks. The stopwatch adds up time across pauses until a reset, and the timer only
 * reports that total. Every intent reaches OnStartCommand, which creates the entry the first time
 * it sees a name and then applies the action. Reports reach BackgroundTimer.Report from a
 * thread-pool thread.
 */
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.OS;
using ZenvoLix.Helpers.Components;

namespace TORRONIX.Droid.Services
{
    /// <summary>
    /// Runs the app's named timers: the "action" extra starts, pauses or resets the timer named by
    /// "name", and every "periodMs" its elapsed time is reported to BackgroundTimer.
    /// </summary>
    [Service(ForegroundServiceType = ForegroundService.TypeDataSync)]
    public class BackgroundTimerService : Service
    {
        class NamedTimer
        {
            public Stopwatch Elapsed = new Stopwatch();
            public Timer Timer;
        }

        readonly Dictionary<string, NamedTimer> timers = new Dictionary<string, NamedTimer>();

        public override IBinder OnBind(Intent intent) => null;

        /// <summary>
        /// From Android 8 a service must show a notification once started as a foreground service.
        /// </summary>
        public override void OnCreate()
        {
            base.OnCreate();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var manager = (NotificationManager)GetSystemService(NotificationService);
                manager.CreateNotificationChannel(new NotificationChannel("timers", "Timers", NotificationImportance.Low));
                var notification = new Notification.Builder(this, "timers")
                    .SetContentTitle("ZenvoLix")
                    .SetSmallIcon(global::Android.Resource.Drawable.IcDialogInfo)
                    .Build();
                StartForeground(1, notification);
            }
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            var name = intent.GetStringExtra("name");
            lock (timers)
            {
                if (!timers.TryGetValue(name, out var timer))
                {
                    timers[name] = timer = new NamedTimer();
                }

                switch (intent.GetStringExtra("action"))
                {
                    case "start":
                        var periodMs = intent.GetIntExtra("periodMs", 1000);
                        timer.Elapsed.Start();
                        // The ??= stops a second start from adding a second timer, so periodMs
                        // only counts on the start that creates the timer: a start with 500 after
                        // a start with 1000 keeps ticking every 1000 ms.
                        timer.Timer ??= new Timer(_ => BackgroundTimer.Report(name, timer.Elapsed.Elapsed), null, periodMs, periodMs);
                        break;
                    case "pause":
                        timer.Elapsed.Stop();
                        timer.Timer?.Dispose();
                        timer.Timer = null;
                        break;
                    case "reset":
                        // Restart zeroes the stopwatch and keeps it running, so a reset while
                        // running goes on counting from zero. A reset while paused stays at zero
                        // until the next start.
                        if (timer.Elapsed.IsRunning)
                            timer.Elapsed.Restart();
                        else
                            timer.Elapsed.Reset();
                        break;
                }
            }
            // Sticky asks Android to restart the service if the system kills it.
            return StartCommandResult.Sticky;
        }
    }
}
