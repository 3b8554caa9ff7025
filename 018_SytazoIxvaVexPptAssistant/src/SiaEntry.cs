/*
 * Holds global switches for logging, event reports, exception reports and configuration. All four
 * start false, and SetDemoMode turns all of them on at once.
 */
namespace Sytazo.IxvaVex.PptAssistant;

public static class SiaEntry
{
    public static bool IsLogDisabled { get; private set; }
    public static bool IsEventReportDisabled { get; private set; }
    public static bool IsExceptionReportDisabled { get; private set; }
    public static bool IsConfigurationDisabled { get; private set; }

    public static void SetDemoMode()
    {
        IsLogDisabled = true;
        IsConfigurationDisabled = true;
        IsEventReportDisabled = true;
        IsExceptionReportDisabled = true;
    }
}
