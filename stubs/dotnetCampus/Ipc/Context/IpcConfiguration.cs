// Stand-in for dotnetCampus.Ipc: the settings of an IPC endpoint.
using System;
using dotnetCampus.Ipc.Threading;
using dotnetCampus.Ipc.Utils.Buffers;
using dotnetCampus.Ipc.Utils.Logging;

namespace dotnetCampus.Ipc.Context
{
    public class IpcConfiguration
    {
        /// <summary>
        /// A peer whose connection broke is connected again on the next request to it.
        /// </summary>
        public bool AutoReconnectPeers { get; set; }

        public IpcTaskScheduling IpcTaskScheduling { get; set; }

        public ISharedArrayPool? SharedArrayPool { get; set; }

        /// <summary>
        /// Makes the logger of an endpoint from its name.
        /// </summary>
        public Func<string, IpcLogger>? IpcLoggerProvider { get; set; }
    }
}
