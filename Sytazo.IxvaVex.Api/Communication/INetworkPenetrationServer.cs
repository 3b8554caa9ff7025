using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// A listener that accepts the connections a phone opens back to the PC.
    /// </summary>
    public interface INetworkPenetrationServer
    {
        IPEndPoint LocalEndPoint { get; }

        void Start();

        void Stop();

        Task<TcpClient?> GetTcpClientAsync();
    }
}
