/*
 * Asks the user for camera, always-on location and notification permissions one after another,
 * each prompt finishing before the next starts. Each helper checks the current status and requests
 * the permission only when it is not granted. If it is still not granted, the helper opens the
 * app's settings page, after a warning alert for camera and location. Exceptions are written to
 * the console, and the status gathered so far is returned.
 */
using System;
using System.Threading.Tasks;

namespace ZenvoLix.Helpers
{
    public static class PermissionHelper
    {

        /// <summary>
        /// Declared async void, so callers cannot await completion or see the returned statuses,
        /// which are discarded here.
        /// </summary>
        public static async void RequestPermissions()
        {
            await CameraPermission();
            await LocationPermission();
            await PushNotificationPermission();
        }

        private static async Task<PermissionStatus> LocationPermission()
        {
            // Stays Unknown if CheckStatusAsync throws before assigning it.
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
                if (status != PermissionStatus.Granted)
                {
                    // RequestAsync may show a system prompt, so it runs only when the status is
                    // not already Granted.
                    status = await Permissions.RequestAsync<Permissions.LocationAlways>();
                }

                if (status != PermissionStatus.Granted)
                {
                    // The alert must be dismissed before the settings page opens. It requires
                    // Application.Current.MainPage, and a failure there is caught below.
                    await Application.Current.MainPage.DisplayAlert("WARNING!", "This app requires Location - \"Always\"\n\n" +
                    " in settings to work as intended. Attempting to use app without these permissions may result in unexpected consequences", "ok");
                    AppInfo.Current.ShowSettingsUI();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return status;
        }

        private static async Task<PermissionStatus> CameraPermission()
        {
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert("WARNING!", "This app requires Camera - \"While In Use\"\n\n" +
                    " in settings to work as intended. Attempting to use app without these permissions may result in unexpected consequences", "ok");
                    AppInfo.Current.ShowSettingsUI();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            return status;
        }

        private static async Task<PermissionStatus> PushNotificationPermission()
        {
            PermissionStatus status = PermissionStatus.Unknown;
            try
            {
                status = await Permissions.CheckStatusAsync<Permissions.PostNotifications>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.PostNotifications>();
                }

                if (status != PermissionStatus.Granted)
                {
                    // Unlike camera and location, no warning is shown before opening settings.
                    AppInfo.Current.ShowSettingsUI();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return status;
        }
    }
}
