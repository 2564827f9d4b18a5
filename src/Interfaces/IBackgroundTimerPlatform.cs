/*
 * Platform hooks that start, stop and reset timers identified by name.
 */
namespace ZenvoLix.Interfaces
{
    public interface IBackgroundTimerPlatform
    {
        void StartTimer(string name, int periodMs);
        void StopTimer(string name);
        void Reset(string name);
    }
}
