namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// How bad a reported error is; sent as the entry's priority.
    /// </summary>
    public enum ErrorLevel
    {
        Error = 1,
        DeveloperMistake = 2,
    }
}
