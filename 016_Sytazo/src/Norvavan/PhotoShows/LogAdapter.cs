using Sytazo.IO;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 照片演示的记录日志
    /// </summary>
    internal static class LogAdapter
    {
        public static void WriteInfoWhereRecordIsEnable(string message) => Log.Debug(message);
    }
}
