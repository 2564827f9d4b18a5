/*
 * One report row: an employee, a time span, a group label, a display name and optional minutes
 * worked.
 */
using System;

namespace ZenvoLix.Models
{
    public class TransactionReport
    {
        public int? EmployeeId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string TransactionTypeGroup { get; set; }
        public bool ShowEmployee { get; set; }
        public double? MinutesWorked { get; set; }
        public string DisplayName { get; set; }
    }
}
