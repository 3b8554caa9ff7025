namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Why the PC closes a client's connection; sent to the client in message 9008.
    /// </summary>
    public enum DisconnectReason
    {
        Normal,
        Timeout,
        InvalidToken,
        NoHandshake,
        Unknown,
    }
}
