namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    /// <summary>
    /// The kind of the service's current action, as the number it sends.
    /// </summary>
    public enum ActionType
    {
        None = 0,
        Download = 1,
        Install = 2,
    }
}
