namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// The second category of business entries; sent by name.
    /// </summary>
    public enum LogDataBusinessType
    {
        User,
    }
}
