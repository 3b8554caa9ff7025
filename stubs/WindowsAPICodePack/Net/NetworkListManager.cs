// Stand-in for Microsoft.WindowsAPICodePack.Net: the Windows Network List Manager. Its COM service
// is not reachable here, so no connection is listed.
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Net
{
    public static class NetworkListManager
    {
        public static IEnumerable<NetworkConnection> GetNetworkConnections() => new List<NetworkConnection>();
    }
}
