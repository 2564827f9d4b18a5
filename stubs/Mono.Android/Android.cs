// Stand-in for Mono.Android (the Android platform): only what src/Droid calls. Starting a service
// hands the Intent to one instance of the service type it names, created on first use, as Android does.
namespace Android.App
{
    public class Application
    {
        public static Android.Content.Context Context { get; } = new Android.Content.Context();
    }

    [Flags]
    public enum ForegroundService
    {
        TypeDataSync = 1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public ForegroundService ForegroundServiceType { get; set; }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public enum NotificationImportance
    {
        Low = 2
    }

    public abstract class Service : Android.Content.Context
    {
        public Notification ForegroundNotification { get; private set; }

        public virtual void OnCreate()
        {
        }

        public abstract Android.OS.IBinder OnBind(Android.Content.Intent intent);

        public virtual StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// Only records the notification: nothing is shown, unlike Android, which posts it and
        /// promotes the service to the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            ForegroundNotification = notification;
        }
    }

    public class Notification
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public int SmallIcon { get; private set; }

        public class Builder
        {
            private readonly Notification notification = new Notification();

            public Builder(Android.Content.Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                notification.SmallIcon = icon;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class NotificationManager
    {
        public List<NotificationChannel> Channels { get; } = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel) => Channels.Add(channel);
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string NotificationService = "notification";

        static readonly Dictionary<Type, Android.App.Service> Services = new Dictionary<Type, Android.App.Service>();
        static readonly Android.App.NotificationManager Notifications = new Android.App.NotificationManager();
        static int startId;

        /// <summary>
        /// Creates the service and runs OnCreate and OnStartCommand synchronously on the calling
        /// thread, with flags always 0, where Android calls them later on the app's main thread.
        /// </summary>
        public void StartService(Intent intent)
        {
            Android.App.Service service;
            lock (Services)
            {
                if (!Services.TryGetValue(intent.ServiceType, out service))
                {
                    service = (Android.App.Service)Activator.CreateInstance(intent.ServiceType);
                    Services[intent.ServiceType] = service;
                    service.OnCreate();
                }
            }
            service.OnStartCommand(intent, 0, Interlocked.Increment(ref startId));
        }

        public void StartForegroundService(Intent intent) => StartService(intent);

        /// <summary>
        /// Every name other than the notification service gives null, while Android returns the
        /// matching system service.
        /// </summary>
        public object GetSystemService(string name) => name == NotificationService ? Notifications : null;
    }

    public class Intent
    {
        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(Context context, Type type)
        {
            ServiceType = type;
        }

        public Type ServiceType { get; }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        UpsideDownCake = 34
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 34, where a real device reports its own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}
