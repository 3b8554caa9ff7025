/*
 * Watches the machine's IPv4 networks and tells subscribers through one static event when they may
 * have changed. The first subscriber starts monitoring. From then on, operating-system
 * address-change notifications and a 5-second poll of the netcom IP and network type both arm a
 * one-shot timer. The timer folds a burst of changes into a single event. Each event carries a
 * fresh snapshot from GetCurrentNetworks: active Ethernet and wireless adapters with their IPv4
 * addresses, plus a netcom entry built from the last polled values. Removing the last subscriber
 * stops the notifications, the netcom helper and the timer.
 */
using Sytazo.Hotspot.Netcom;
using Sytazo.IO;
using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.NorvavanNote.Utils
{
    public static class NetworkMonitoring
    {
        /// <summary>
        /// Serializes subscribe and unsubscribe, so the null check and the Start or Stop call
        /// happen atomically with the change to the subscriber list.
        /// </summary>
        private static object _eventLock = new object();

        public static event EventHandler<NetworkInfoEventArgs> NetworkInfoChanged
        {
            add
            {
                lock (_eventLock)
                {
                    InternalNetworkInfoChanged += value;

                    // Start is not awaited; it sets _working before its first await, so a second
                    // subscriber does not start it again.
                    if (InternalNetworkInfoChanged != null && !_working)
                    {
                        NetworkMonitoring.Start();
                    }
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    InternalNetworkInfoChanged -= value;

                    // Monitoring keeps running while any handler is still attached and stops only
                    // once none remain.
                    if (InternalNetworkInfoChanged == null && _working)
                    {
                        NetworkMonitoring.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Backing event behind the public accessors; the timer callback invokes it directly.
        /// </summary>
        private static event EventHandler<NetworkInfoEventArgs> InternalNetworkInfoChanged = null;

        /// <summary>
        /// Serves both as the started flag checked by the accessors and as the loop condition of
        /// NetcomPoll.
        /// </summary>
        private static bool _working = false;

        private static NetcomHelper _netcomHelper = new NetcomHelper();

        /// <summary>
        /// Last values seen by NetcomPoll; GetCurrentNetworks adds a netcom entry only when the IP
        /// is non-null and the type is not unknown.
        /// </summary>
        private static string _netcomIP = null;
        private static NetcomNetworkType _netcomNetworkType = NetcomNetworkType.unknown;

        /// <summary>
        /// Null before Start and after Stop, which turns OnNetworkChange into a no-op at those
        /// times.
        /// </summary>
        private static Timer _raiseEventTimer;
        private static async Task Start()
        {
            _working = true;

            // Created with infinite due time and period, so it stays idle until OnNetworkChange
            // arms it.
            _raiseEventTimer = new Timer(RaiseNetworkInfoChangedEvent, null, Timeout.Infinite, Timeout.Infinite);

            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;

            // Polling starts only if the helper reports that communication came up; otherwise only
            // address-change notifications produce events.
            var startedNetcomCommunication = await _netcomHelper.StartCommunication();
            if (startedNetcomCommunication)
            {
                // 循环读取Netcom信息
                Task.Run(NetcomPoll);
            }
        }

        private static void Stop()
        {
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;

            _netcomHelper.StopCommunication();
            if (_raiseEventTimer != null)
            {
                _raiseEventTimer.Dispose();
                _raiseEventTimer = null;
            }
            // Clearing the flag ends NetcomPoll at its next loop check, after its current fetches
            // and 5-second delay finish.
            _working = false;
        }

        private static async Task NetcomPoll()
        {
            while (_working)
            {
                // Polling interface info
                var netcomIp = await _netcomHelper.FetchNetcomIp();
                var netcomNetworkType = await _netcomHelper.FetchNetcomNetworkType();
                // An event is scheduled only when the IP or the type differs from the stored pair;
                // the first poll that returns a non-null IP or a known type counts as a change.
                if (netcomIp != _netcomIP || netcomNetworkType != _netcomNetworkType)
                {
                    _netcomIP = netcomIp;
                    _netcomNetworkType = netcomNetworkType;
                    OnNetworkChange();
                }
                await Task.Delay(5000);
            }
        }

        private static void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            OnNetworkChange();
        }

        private static void OnNetworkChange()
        {
            // Each call moves the single firing 500 ms into the future, so a burst collapses into
            // one event: calls at 0, 200 and 400 ms yield one event at about 900 ms.
            _raiseEventTimer?.Change(TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);
        }

        private static void RaiseNetworkInfoChangedEvent(object state)
        {
            // Runs on a timer thread with a null sender; the snapshot reflects the state at firing
            // time, not when the change was seen.
            InternalNetworkInfoChanged?.Invoke(null, new NetworkInfoEventArgs(NetworkMonitoring.GetCurrentNetworks()));
        }

        public static List<NetworkInfo> GetCurrentNetworks()
        {
            var results = new List<NetworkInfo>();
            try
            {
                // LogNetworksInfo runs as soon as the query is built and logs every adapter; the
                // where clause then keeps only adapters that are up, support IPv4, and are
                // Ethernet or wireless.
                var interfaces = from ni in NetworkInterface.GetAllNetworkInterfaces().LogNetworksInfo()
                                 where ni.OperationalStatus == OperationalStatus.Up &&
                                        ni.Supports(NetworkInterfaceComponent.IPv4) &&
                                        (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet || ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                 select ni;

                foreach (var i in interfaces)
                {
                    // only get v4 address
                    var ipAddresses = (from ipAddress in i.GetIPProperties().UnicastAddresses
                                       where ipAddress.Address.AddressFamily == AddressFamily.InterNetwork
                                       select ipAddress.Address).ToList();
                    // An adapter that passes the filter but has no IPv4 unicast address produces
                    // no entry.
                    if (!ipAddresses.Any())
                        continue;

                    var networkName = string.Empty;
                    Guid adapterGuid;
                    // A network name is looked up only when the adapter Id parses as a GUID;
                    // otherwise the entry gets Guid.Empty and an empty name.
                    if (Guid.TryParse(i.Id, out adapterGuid))
                    {
                        networkName = NetworkMonitoring.GetNetworkName(adapterGuid);
                    }
                    else
                    {
                        Log.Warn("Parse interface guid fail: " + i.Id);
                        adapterGuid = Guid.Empty;
                    }

                    // One entry per address: a wireless adapter with two IPv4 addresses yields two
                    // Wlan entries that share the same GUID and name.
                    foreach (var address in ipAddresses)
                    {
                        results.Add(new NetworkInfo()
                        {
                            AdapterGuid = adapterGuid,
                            IPAddress = address.ToString(),
                            NetworkType = i.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? NetworkType.Wlan : NetworkType.Eth,
                            NetworkName = networkName
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries gathered before the failure are kept, and the netcom entry below is
                // still appended.
                Log.Warn("GetCurrentNetworks Failed", ex);
            }

            if (_netcomIP != null && _netcomNetworkType != NetcomNetworkType.unknown)
            {
                // The netcom entry has no adapter GUID or network name. Hotspot maps to
                // HotSpot|Wlan|Netcom, wlanap maps to Wlan|Netcom, and any other known type falls
                // back to the hotspot combination.
                results.Add(new NetworkInfo()
                {
                    IPAddress = _netcomIP,
                    NetworkType = _netcomNetworkType == NetcomNetworkType.hotspot ? (NetworkType.HotSpot | NetworkType.Wlan | NetworkType.Netcom) :
                                  _netcomNetworkType == NetcomNetworkType.wlanap ? (NetworkType.Wlan | NetworkType.Netcom) :
                                  (NetworkType.HotSpot | NetworkType.Wlan | NetworkType.Netcom)
                });
            }

            Log.Info($"[NetworkMonitoring] GetCurrentNetworks result: Count={results.Count}, IPs=[{string.Join(",", results.Select(x => $"{x.IPAddress}({x.NetworkType})"))}]");

            return results;
        }

        /// <summary>
        /// Logs each adapter as included or excluded, using the query's tests plus a non-empty IPv4
        /// list, then returns the same array so the query can continue from it.
        /// </summary>
        private static NetworkInterface[] LogNetworksInfo(this NetworkInterface[] allInterfaces)
        {
            Log.Info($"[NetworkMonitoring] GetCurrentNetworks: Total interfaces={allInterfaces.Length}");
            foreach (var ni in allInterfaces)
            {
                var isUp = ni.OperationalStatus == OperationalStatus.Up;
                var supportsIpv4 = ni.Supports(NetworkInterfaceComponent.IPv4);
                var isEthOrWlan = ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                  ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
                // Addresses are read only for adapters that are up and support IPv4; all others
                // are logged with an empty list.
                var ips = isUp && supportsIpv4 ? ni.GetIPProperties().UnicastAddresses
                    .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(x => x.Address.ToString())
                    .ToList() : new List<string>();

                if (!isUp || !supportsIpv4 || !isEthOrWlan || !ips.Any())
                {
                    Log.Info($"[NetworkMonitoring] Excluded interface: Name={ni.Name}, Type={ni.NetworkInterfaceType}, Status={ni.OperationalStatus}, SupportsIPv4={supportsIpv4}, IPs=[{string.Join(",", ips)}]");
                }
                else
                {
                    Log.Info($"[NetworkMonitoring] Included interface: Name={ni.Name}, Type={ni.NetworkInterfaceType}, IPs=[{string.Join(",", ips)}]");
                }
            }
            return allInterfaces;
        }

        private static string GetNetworkName(Guid adapterId)
        {
            try
            {
                // Takes the first connection whose adapter ID equals the GUID and returns its
                // network's name.
                var connection = NetworkListManager.GetNetworkConnections().Where(x => x.AdapterId == adapterId).FirstOrDefault();
                if (connection != null)
                    return connection.Network.Name;
            }
            catch (Exception ex)
            {
                Log.Warn("Get network name failed", ex);
            }

            // Returned when no connection matches or the lookup throws.
            return string.Empty;
        }
    }

    public class NetworkInfoEventArgs : EventArgs
    {
        public NetworkInfoEventArgs(List<NetworkInfo> networkInfos)
        {
            // Rejects a null list, so handlers can enumerate NetworkInfos without checking it.
            NetworkInfos = networkInfos ?? throw new ArgumentNullException(nameof(networkInfos));
        }

        public List<NetworkInfo> NetworkInfos { get; }
    }

    public class NetworkInfo
    {
        public Guid AdapterGuid { get; set; }

        public string IPAddress { get; set; }
        public string NetworkName { get; set; }

        /// <summary>
        /// Adapter entries hold exactly Eth or Wlan, while netcom entries hold a bitwise
        /// combination, so checking a netcom entry for Wlan needs a flag test.
        /// </summary>
        public NetworkType NetworkType { get; set; }
    }

    public class NetcomInfo
    {
        public string IpAddress { get; set; }
        public string NetworkName { get; set; }
        public string Password { get; set; }
        public int NetworkType { get; set; }
    }
}
