using System;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// The token carried by the pairing QR code; a phone's handshake must present it.
    /// </summary>
    public interface IQrcodeTokenProvider
    {
        event EventHandler? TokenRefreshed;

        short GetCurrentToken();

        void UpdateToken();
    }
}
