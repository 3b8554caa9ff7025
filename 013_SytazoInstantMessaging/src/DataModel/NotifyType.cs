namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// The notification id the IM SDK passes to the notify callback.
    /// </summary>
    public enum NotifyType
    {
        EnterRoom,
        LeaveRoom,
        AccountKick,
        Login,
        Logout,
    }
}
