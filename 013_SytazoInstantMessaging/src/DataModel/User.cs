namespace Sytazo.InstantMessaging.DataModel
{
    public class User
    {
        public string? Token { get; set; }

        public string? Uid { get; set; }

        public string? AppCode { get; set; }
    }
}
