namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// The auth JSON of a guest connection.
    /// </summary>
    public class GuestAuth
    {
        public Guest? Guest { get; set; }
    }
}
