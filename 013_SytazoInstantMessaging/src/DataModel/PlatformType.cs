namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// The platform a client signs in from; its value is the platform number the IM SDK uses.
    /// </summary>
    public enum PlatformType : ushort
    {
        Unknown = 0,
        Windows = 1,
        Android = 2,
        IOS = 3,
    }
}
