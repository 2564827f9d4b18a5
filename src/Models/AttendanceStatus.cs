/*
 * Attendance states; NoStatus is 0, so it is the default value.
 */
namespace ZenvoLix.Models
{
    public enum AttendanceStatus
    {
        NoStatus,
        Present,
        Absent,
        Out
    }
}
