/*
 * Parses a fixed revision number once, using the invariant culture, and returns it as the
 * application's version key.
 */
using System.Globalization;

namespace Sytazo.IxvaVex.Utils
{
    public static class AppInfoExtension
    {
        public static readonly long GitRevisionNumber = long.Parse("90914", CultureInfo.InvariantCulture);

        public static long GetAppVersionKey()
        {
            return GitRevisionNumber;
        }
    }
}
