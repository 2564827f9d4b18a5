/*
 * Event data that carries a local notification's title and message.
 */
using System;

namespace ZenvoLix.Models
{
    public class LocalNotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
