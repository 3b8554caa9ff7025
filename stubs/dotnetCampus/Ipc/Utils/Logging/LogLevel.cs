// Stand-in for dotnetCampus.Ipc: the level of a log entry.
namespace dotnetCampus.Ipc.Utils.Logging
{
    public enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Information = 2,
        Warning = 3,
        Error = 4,
        Critical = 5,
        None = 6,
    }
}
