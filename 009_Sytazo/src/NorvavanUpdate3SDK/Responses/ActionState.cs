namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    /// <summary>
    /// The state of the service's current action, as the number it sends.
    /// </summary>
    public enum ActionState
    {
        None = 0,
        Running = 1,
        Success = 2,
        Failed = 3,
    }
}
