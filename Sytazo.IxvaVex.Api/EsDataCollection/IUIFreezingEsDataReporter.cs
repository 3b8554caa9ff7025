namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Reports times the UI thread stopped responding.
    /// </summary>
    public interface IUIFreezingEsDataReporter
    {
        void Report(long elapsedMilliseconds, string message);
    }
}
