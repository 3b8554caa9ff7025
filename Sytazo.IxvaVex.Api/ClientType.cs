namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The app a connected client runs. The handshake tells only the note app from the SIA phone
    /// app; the booth (Collection), the mini-app (Mini) and the remote control (MOBILE) all run in
    /// the SIA phone app, so they name the same value.
    /// </summary>
    public enum ClientType
    {
        Easinote,
        SIAVelsatecApp,
        Collection = SIAVelsatecApp,
        Mini = SIAVelsatecApp,
        MOBILE = SIAVelsatecApp,
    }
}
