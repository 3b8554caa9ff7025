using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Sytazo.IxvaVex.Utils;
using Sytazo.NorvavanNote.Utils;

namespace Sytazo.IxvaVex.Tests.Utils;

public class UtilsTests
{
    [Fact]
    public void NetworkMonitoringListsThisMachinesIpv4Addresses()
    {
        var expected = NetworkInterface.GetAllNetworkInterfaces()
            .Where(ni => ni.OperationalStatus == OperationalStatus.Up
                         && ni.NetworkInterfaceType is NetworkInterfaceType.Ethernet or NetworkInterfaceType.Wireless80211)
            .SelectMany(ni => ni.GetIPProperties().UnicastAddresses)
            .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(a => a.Address.ToString())
            .OrderBy(a => a);

        var networks = NetworkMonitoring.GetCurrentNetworks();

        Assert.Equal(expected, networks.Select(n => n.IPAddress).OrderBy(a => a));
        Assert.All(networks, n => Assert.True(n.NetworkType is NetworkType.Eth or NetworkType.Wlan));
    }

    [Fact]
    public void Crc64MatchesTheJonesCheckValueAndChainsAcrossPieces()
    {
        var data = Encoding.ASCII.GetBytes("123456789");

        Assert.Equal(0xe9c6d914c4b8d9caUL, Crc64.Compute(data));
        Assert.Equal(Crc64.Compute(data), Crc64.Compute(data[4..], Crc64.Compute(data[..4])));
    }
}
