namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// The category of a telemetry entry; sent by name.
    /// </summary>
    public enum LogDataCategory
    {
        Analysis,
        Diagnosis,
        Business,
        Elapsed,
        Debug,
        Verbose,
        Trace,
        PerformanceRecord,
    }
}
