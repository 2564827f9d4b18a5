/*
 * Vacation request states; Unknown is zero, so an unset status defaults to Unknown.
 */
namespace ZenvoLix.Models
{
    public enum VacationRequestStatus
    {
        Unknown = 0,
        Pending = 1,
        Approved = 2,
        Denied = 3
    }
}
