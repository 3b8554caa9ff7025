using System;
using System.IO;

namespace Sytazo.IxvaVex.Api.GuardConfigurations
{
    /// <summary>
    /// Where the guard process is and the mutex it holds while it runs.
    /// </summary>
    public static class GuardConfiguration
    {
        public const string GuardApplicationName = "IxvaVexGuard";

        public static string GetGuardProcessMutexName() => GuardApplicationName + "_SingletonMutex";

        public static FileInfo GetGuardApplicationFile() => new(Path.Combine(AppContext.BaseDirectory, GuardApplicationName + ".exe"));
    }
}
