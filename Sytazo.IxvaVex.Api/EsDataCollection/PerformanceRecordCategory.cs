namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// What a performance record measures; sent by name as its first category.
    /// </summary>
    public enum PerformanceRecordCategory
    {
        Startup,
        Memory,
        Cpu,
    }
}
