/*
 * Controls named timers in an Android background service by sending it intents instead of calling
 * it directly. Each method builds an intent for BackgroundTimerService with the timer's name under
 * "name" and a command under "action" ("start", "pause" or "reset"). Only starting adds the period
 * in milliseconds. Renaming a key or an action string changes what the service receives.
 */
using Android.Content;
using Android.OS;
using ZenvoLix.Interfaces;
using TORRONIX.Droid.Services;

namespace ZenvoLix.Droid
{
    public class BackgroundTimerPlatform : IBackgroundTimerPlatform
    {
        public void StartTimer(string name, int periodMs)
        {
            
            Context context = global::Android.App.Application.Context;

            var serviceIntent = new Intent(context, typeof(BackgroundTimerService));
            serviceIntent.PutExtra("name", name);
            serviceIntent.PutExtra("periodMs", periodMs);
            serviceIntent.PutExtra("action", "start"); // Add an action to distinguish between starting and pausing/resuming

            // From API 26 a background app has to use StartForegroundService to launch a service,
            // and Android then expects the service to call StartForeground shortly after or it
            // stops it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) // O for Oreo (API 26)
            {
                context.StartForegroundService(serviceIntent);
            }
            else
            {
                context.StartService(serviceIntent);
            }
        }

        public void StopTimer(string name)
        {

            Context context = global::Android.App.Application.Context;
            var serviceIntent = new Intent(context, typeof(BackgroundTimerService));
            serviceIntent.PutExtra("name", name);
            serviceIntent.PutExtra("action", "pause");
            context.StartService(serviceIntent);
        }

        public void Reset(string name)
        {

            Context context = global::Android.App.Application.Context;

            var serviceIntent = new Intent(context, typeof(BackgroundTimerService));
            serviceIntent.PutExtra("name", name);
            serviceIntent.PutExtra("action", "reset");
            context.StartService(serviceIntent);
        }
    }
}
