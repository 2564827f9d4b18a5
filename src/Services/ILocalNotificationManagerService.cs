/*
 * Declares a local notification contract: sending with an optional time and location, receiving,
 * and an event raised for received notifications.
 */
using System;
using Microsoft.Maui.Devices.Sensors;

namespace ZenvoLix.Services
{
    public interface ILocalNotificationManagerService
    {
        event EventHandler NotificationReceived;
        void SendNotification(string title, string message, DateTime? notifyTime = null, Location location = null);
        void ReceiveNotification(string title, string message);
    }
}
