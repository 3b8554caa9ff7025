/*
 * Classifies IOExceptions by the Win32 error code held in the low 16 bits of HResult. For example,
 * 0x80070070 gives 0x70, disk full, and GetErrorCode returns FullDisk(80070070).
 */
using System.IO;

namespace Sytazo.IxvaVex.Utils;

public static class IOExceptionExtensions
{
    private const int ErrorHandleDiskFull = 0x27;
    private const int ErrorDiskFull = 0x70;

    public static bool IsDiskFull(this IOException exception)
    {
        var result = exception.HResult & 0xFFFF;
        return result == ErrorHandleDiskFull || result == ErrorDiskFull;
    }

    public static string GetErrorCode(this IOException exception)
    {
        var code = $"{exception.HResult:X}";
        return exception.IsDiskFull() ? $"FullDisk({code})" : code;
    }
}
