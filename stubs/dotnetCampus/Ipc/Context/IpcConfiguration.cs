// Stand-in for dotnetCampus.Ipc: the settings of an IPC endpoint.
using dotnetCampus.Ipc.Threading;

namespace dotnetCampus.Ipc.Context
{
    public class IpcConfiguration
    {
        /// <summary>
        /// A peer whose connection broke is connected again on the next request to it.
        /// </summary>
        public bool AutoReconnectPeers { get; set; }

        public IpcTaskScheduling IpcTaskScheduling { get; set; }
    }
}
