/*
 * Enumerates transaction kinds as explicit integer codes, one through nine.
 */
namespace ZenvoLix.Models;

public enum TransactionTypes : int
{
    In = 1,
    Out = 2,
    unknown = 3,
    MiscStart = 4,
    MiscEnd = 5,
    Arrived = 6,
    Departed = 7,
    VacationStart = 8,
    VacationEnd = 9
}
