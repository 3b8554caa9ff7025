using Sytazo.Norvavan.PhotoShows.Api;
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.PhotoShowsAssistant
{
    /// <summary>
    /// Downloads a photo over a TCP connection taken from the network penetration manager for the
    /// locked client, instead of connecting to the URL host directly.
    /// </summary>
    internal class NetworkPenetrationDownloadHandler : INetworkPenetrationDownloadHandler
    {
        public async Task<HttpResponse> DownloadAsync(string url, string fullName)
        {
            TcpClient? client = null;
            var communicationClient = CurrentClientHelper.CurrentCommunicationClient;
            // With no locked client, or no penetration client for it, nothing is downloaded and
            // BadGateway is returned.
            if (communicationClient is not null)
            {
                var penetrationClient = Sytazo.Composition.Container.Current.Get<INetworkPenetrationManager>().GetByClient(communicationClient);
                if (penetrationClient is not null)
                {
                    client = await penetrationClient.GetTcpClientAsync();
                }
            }
            if (client is not null)
            {
                try
                {
                    var handler = new SocketsHttpHandler
                    { ConnectCallback = (context, token) => new ValueTask<Stream>(new NetworkStream(client.Client, false)) };
                    using var httpClient = new HttpClient(handler);
                    HttpStatusCode statusCode;
                    using (var file = File.OpenWrite(fullName))
                    {
                        // The phone's status is passed on, so an error page saved here is not
                        // taken for the photo.
                        var response = await httpClient.GetAsync(url);
                        statusCode = response.StatusCode;
                        await response.Content.CopyToAsync(file);
                    }
                    return new HttpResponse(statusCode, null);
                }
                catch (Exception e)
                {
                    Log.Error("[NetworkPenetrationDownloadHandler] Down failed:", e);
                    // Status 0 together with the exception marks a failure, which is distinct from
                    // the BadGateway result for a missing tunnel.
                    return new HttpResponse(0, e);
                }
                finally
                {
                    // The tunnel socket is closed after every attempt, whether it succeeded or
                    // failed, so each download needs a fresh connection.
                    client.Close();
                }
            }

            return new HttpResponse(HttpStatusCode.BadGateway, null);
        }
    }
}
