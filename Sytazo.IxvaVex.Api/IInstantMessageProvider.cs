namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The program's instant-messaging connection, as far as the pairing QR code needs it.
    /// </summary>
    public interface IInstantMessageProvider
    {
        /// <summary>
        /// The user id this PC signed in to instant messaging with; null while it has not.
        /// </summary>
        string? CurrentUserId { get; }
    }
}
