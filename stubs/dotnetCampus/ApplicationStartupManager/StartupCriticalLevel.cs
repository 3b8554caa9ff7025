// Stand-in for dotnetCampus.ApplicationStartupManager: how much a failing task matters.
namespace dotnetCampus.ApplicationStartupManager
{
    public enum StartupCriticalLevel
    {
        NotCritical = -1,
        Normal = 0,
        High = 1,
        Critical = 2,
        Fatal = 3,
    }
}
