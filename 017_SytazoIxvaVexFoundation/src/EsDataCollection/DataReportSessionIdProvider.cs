/*
 * Holds one session id, built by the static constructor when the type is first used and reused
 * after that.
 */
using System;
using System.Diagnostics;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    class DataReportSessionIdProvider
    {
        static DataReportSessionIdProvider()
        {
            SessionId = BuildSessionId();
        }

        public static string SessionId { get; }

        private static string BuildSessionId()
        {
            var currentProcessId = Process.GetCurrentProcess().Id;
            var time = DateTime.Now.ToString("yyMMddHHmmss");
            var guid = Guid.NewGuid().ToString().Substring(0, 8);
            // Joins the process id, the local time to the second and the first eight hex digits of
            // a new GUID, giving the shape "<pid>-<yyMMddHHmmss>-<8 hex digits>"; the GUID part
            // separates ids that share a process id and second.
            return $"{currentProcessId}-{time}-{guid}";
        }
    }
}
