/*
 * Calendar appointment for a vacation request, holding its time range, time zones, label and
 * colours. The two static helpers turn a request's status into a background brush and a status
 * word, so a caller can fill Background and EventName from a VacationRequest. Pending gives white
 * and "Pending", Approved gives green and "Approved", Denied gives red and "Denied".
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZenvoLix.Models
{
    public class VacationAppointment
    {
        public int? Id { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public bool IsAllDay { get; set; }

        public string EventName { get; set; }

        public TimeZoneInfo StartTimeZone { get; set; }

        public TimeZoneInfo EndTimeZone { get; set; }

        public Brush Background { get; set; }

        public Color TextColor { get; set; }

        public static Brush GetAppointmentBackground(VacationRequest vacation)
        {
            // White is the starting value, so any status not listed below also gets a white
            // background.
            Brush background = Brush.White;
            switch (vacation.vacationRequestStatusId)
            {
                case VacationRequestStatus.Pending: background = Brush.White; break;
                case VacationRequestStatus.Approved: background = Brush.Green; break;
                case VacationRequestStatus.Denied: background = Brush.Red; break;
            }
            return background;
        }

        public static string GetAppointmentText(VacationRequest vacation)
        {
            // Any status not listed below gives an empty label.
            string text = "";
            switch (vacation.vacationRequestStatusId)
            {
                case VacationRequestStatus.Pending: text = "Pending"; break;
                case VacationRequestStatus.Approved: text = "Approved"; break;
                case VacationRequestStatus.Denied: text = "Denied"; break;
            }
            return text;
        }
    }
}
