namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// The instant-messaging connection of this PC; the pairing QR code carries its user id.
    /// </summary>
    public interface IInstantMessageProvider
    {
        string? CurrentUserId { get; }
    }
}
