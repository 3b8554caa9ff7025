namespace Sytazo.InstantMessaging.DataModel
{
    public class Guest
    {
        public string? GuestId { get; set; }
    }
}
