namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Keeps the reverse-connection listener opened for each phone.
    /// </summary>
    public interface INetworkPenetrationManager
    {
        INetworkPenetrationServer? GetByClient(ICommunicationClient client);
    }
}
