namespace Sytazo.NorvavanUpdate3SDK.Context
{
    /// <summary>
    /// Why an install is asked for; sent to the service as its integer value.
    /// </summary>
    public enum UpdateType
    {
        Manual = 1,
        UPDATE = 2,
    }
}
