/*
 * Vacation request that adds a reason, a status and time-of-day views over the inherited StartTime
 * and EndTime for form fields. Setting a time keeps the calendar date and replaces only the time.
 */
using ZenvoLix.Models.Dto;
using System;
using System.ComponentModel.DataAnnotations;

namespace ZenvoLix.Models
{
    public class VacationRequest : VacationBlockoutDto
    {
        [Display(Name = "Start Time")]
        public TimeOnly StartTime_tmspan {
            get { return TimeOnly.FromDateTime(StartTime); }
            // For example, a StartTime of 08:00 set to 13:30 becomes 13:30 on the same day.
            set { StartTime = StartTime.Date.Add(value.ToTimeSpan()); }   
        }

        [Display(Name = "End Time")]
        public TimeOnly EndTimee_tmspan
        {
            get { return TimeOnly.FromDateTime(EndTime); }
            set { EndTime = EndTime.Date.Add(value.ToTimeSpan()); }
        }

        [Display(Name = "Reason")]
        public string Reason { get; set; }

        [Display(AutoGenerateField = false)]
        public VacationRequestStatus vacationRequestStatusId { get; set; }
    }
}
