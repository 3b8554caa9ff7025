namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// What a user connection needs; every value must be set, an empty string is allowed.
    /// </summary>
    public class ConnectInfo
    {
        public string ImHost { get; set; } = null!;

        public string AppId { get; set; } = null!;

        public string AppCode { get; set; } = null!;

        public string UserId { get; set; } = null!;

        public string Token { get; set; } = null!;

        public string DeviceMac { get; set; } = null!;
    }
}
