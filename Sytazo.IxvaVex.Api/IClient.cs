using Sytazo.IxvaVex.Api.Communication;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// A phone or tablet that has completed the handshake.
    /// </summary>
    public interface IClient
    {
        ICommunicationClient CommunicationClient { get; }

        string AppCode { get; }

        ClientType Type { get; }

        string Name { get; }

        string ID { get; }

        string Uid { get; }

        void Disconnect(DisconnectReason disconnectReason);
    }
}
