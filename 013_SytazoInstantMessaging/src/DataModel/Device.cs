namespace Sytazo.InstantMessaging.DataModel
{
    public class Device
    {
        public string? DeviceId { get; set; }

        public string? DeviceToken { get; set; }
    }
}
