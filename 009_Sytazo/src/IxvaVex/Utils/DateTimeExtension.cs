/*
 * Converts between DateTime values and whole-millisecond counts measured from the Unix epoch;
 * fractions are truncated and the DateTime Kind is ignored in both directions.
 */
using System;

namespace Sytazo.IxvaVex.Utils;

public static class DateTimeExtension
{
    public static long GetTimeSpan(this DateTime dateTime) => (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;

    public static DateTime ConvertUtcTimeToCurrentTime(this DateTime utcDateTime) => utcDateTime.AddMilliseconds((DateTime.Now - DateTime.UtcNow).TotalMilliseconds);

    public static long ToTimeSpan(this DateTime dateTime) => (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;

    /// <summary>
    /// With isUtcTime false a fixed eight-hour offset is added, not the machine's time zone.
    /// </summary>
    public static DateTime ToDateTime(this long timeSpan, bool isUtcTime = true)
        => isUtcTime ? new DateTime(1970, 1, 1).AddMilliseconds(timeSpan) : new DateTime(1970, 1, 1).AddHours(8).AddMilliseconds(timeSpan);

}
