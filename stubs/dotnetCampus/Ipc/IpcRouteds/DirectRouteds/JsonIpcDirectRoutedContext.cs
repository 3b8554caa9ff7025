// Stand-in for dotnetCampus.Ipc: what a request handler knows about the request.
namespace dotnetCampus.Ipc.IpcRouteds.DirectRouteds
{
    public class JsonIpcDirectRoutedContext
    {
        public JsonIpcDirectRoutedContext(string peerName)
        {
            PeerName = peerName;
        }

        /// <summary>
        /// The pipe name the requesting peer serves, to send it notifications.
        /// </summary>
        public string PeerName { get; }
    }
}
