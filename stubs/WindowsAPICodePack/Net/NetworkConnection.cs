// Stand-in for Microsoft.WindowsAPICodePack.Net: one connection of a network adapter.
using System;

namespace Microsoft.WindowsAPICodePack.Net
{
    public class NetworkConnection
    {
        public NetworkConnection(Guid adapterId, Network network)
        {
            AdapterId = adapterId;
            Network = network;
        }

        public Guid AdapterId { get; }

        public Network Network { get; }
    }
}
