namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class OsVersion
{
    public static bool IsWin10OrGreater() => OperatingSystem.IsWindowsVersionAtLeast(10);
}
