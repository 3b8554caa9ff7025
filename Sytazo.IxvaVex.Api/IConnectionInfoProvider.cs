using System;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Works out how a phone can reach this PC and publishes it, with the pairing QR string.
    /// </summary>
    public interface IConnectionInfoProvider
    {
        event EventHandler<ConnectionInfo> ConnectionInfoUpdated;

        /// <summary>
        /// Starts a refresh; the result comes through ConnectionInfoUpdated.
        /// </summary>
        void UpdateConnectionInfo();
    }
}
