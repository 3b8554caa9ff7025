namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// The auth JSON of a user connection.
    /// </summary>
    public class Auth
    {
        public User? User { get; set; }

        public Extras? Extras { get; set; }

        public Device? Device { get; set; }
    }
}
