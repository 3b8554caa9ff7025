using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.UI.Connection;
using Sytazo.NorvavanNote.Utils;

namespace Sytazo.IxvaVex.Tests.UI;

/// <summary>
/// The container is process-wide: these tests swap in their own and run alone.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class UICollection
{
    public const string Name = "UI";
}

[Collection(UICollection.Name)]
public class ConnectionQrCodeTests : IDisposable
{
    private readonly Container _previous = Container.Current;
    private readonly TestSocketServerManager _sockets = new() { StaticPort = 49638, Port = 50001 };
    private readonly TestInstantMessageProvider _im = new() { CurrentUserId = "im-7" };

    public ConnectionQrCodeTests()
    {
        Container.Current = new Container();
        Container.Current.Set<ISocketServerManager>(() => _sockets);
        Container.Current.Set<IInstantMessageProvider>(() => _im);
    }

    public void Dispose() => Container.Current = _previous;

    [Fact]
    public void PairingStringCarriesTokenAddressesPortsNetworkAndUserId()
    {
        var networks = new[]
        {
            new NetworkInfo { IPAddress = "192.168.1.10", NetworkType = NetworkType.Wlan },
            new NetworkInfo { IPAddress = "10.0.0.2", NetworkType = NetworkType.Eth },
            new NetworkInfo { IPAddress = "fe80::1", NetworkType = NetworkType.Eth },
            new NetworkInfo { IPAddress = "192.168.137.1", NetworkType = NetworkType.SoftAP | NetworkType.Hostnet },
            new NetworkInfo { IPAddress = "172.16.0.1", NetworkType = NetworkType.Netcom | NetworkType.Hostnet },
        };

        var url = ConnectionQrCodeGenerator.GetQrCodeString(networks, "教室 Wi-Fi", "p&w=1", 0x1234);

        Assert.StartsWith("https://qrcode.example/connect?", url);
        var query = Query(url);
        var os = (byte)(Environment.OSVersion.Version.Major >= 10 ? 1 : 0);
        Assert.Equal(new byte[] { 0x03, os, 0x34, 0x12 }, Convert.FromBase64String(query["e"]));
        // Flag byte then the IPv4 bytes; the IPv6 address is left out.
        Assert.Equal(new byte[]
        {
            0, 192, 168, 1, 10,
            1, 10, 0, 0, 2,
            4, 192, 168, 137, 1,
            2, 172, 16, 0, 1,
        }, Convert.FromBase64String(query["i"]));
        // Static port first, each big-endian: 49638 = C1E6, 50001 = C351.
        Assert.Equal(new byte[] { 0xC1, 0xE6, 0xC3, 0x51 }, Convert.FromBase64String(query["o"]));
        Assert.Equal("教室 Wi-Fi", Uri.UnescapeDataString(query["s"]));
        Assert.Equal("p&w=1", Uri.UnescapeDataString(query["p"]));
        Assert.Equal("im-7", query["d"]);
    }

    [Fact]
    public void PairingStringLeavesOutEmptyNetworkNameAndUser()
    {
        _im.CurrentUserId = null;

        var url = ConnectionQrCodeGenerator.GetQrCodeString(new[] { new NetworkInfo { IPAddress = "192.168.1.10", NetworkType = NetworkType.Wlan } }, null!, "", 7);

        Assert.Equal(new[] { "e", "i", "o" }, Query(url).Keys);
    }

    [Fact]
    public void PairingStringFallsBackToTheBareUrl()
    {
        Assert.Equal("https://qrcode.example/connect", ConnectionQrCodeGenerator.GetQrCodeString(null!, "ssid", "pass", 1));

        // Without a socket server to name the ports, no half-built string goes out.
        Container.Current = new Container();
        Assert.Equal("https://qrcode.example/connect",
            ConnectionQrCodeGenerator.GetQrCodeString(new[] { new NetworkInfo { IPAddress = "192.168.1.10", NetworkType = NetworkType.Wlan } }, "ssid", "pass", 1));
    }

    [Fact]
    public async Task TokenRefreshedElsewhereRebuildsTheStringWithoutIssuingAnother()
    {
        var tokens = new TestTokenProvider();
        Container.Current.Set<IQrcodeTokenProvider>(() => tokens);
        Container.Current.Set(() => new ConnectionWindowViewModel());
        IConnectionInfoProvider provider = new ConnectionInfoProvider();
        var updates = new List<ConnectionInfo>();
        provider.ConnectionInfoUpdated += (_, info) =>
        {
            lock (updates)
            {
                updates.Add(info);
            }
        };

        // A full refresh issues a new token before the string is built.
        provider.UpdateConnectionInfo();
        await WaitUntil(() => updates.Count == 1);
        Assert.Equal(1, tokens.Updates);

        tokens.Refresh(0x0203);
        await WaitUntil(() => updates.Count == 2);
        Assert.Equal(1, tokens.Updates);
        Assert.Equal(new byte[] { 0x03, 0x02 }, Convert.FromBase64String(Query(updates[1].QrCodeString!)["e"])[2..]);
    }

    [Fact]
    public void AHandlerThatThrowsOnceDoesNotStopLaterQrCodes()
    {
        var tokens = new TestTokenProvider();
        Container.Current.Set<IQrcodeTokenProvider>(() => tokens);
        Container.Current.Set(() => new ConnectionWindowViewModel());
        IConnectionInfoProvider provider = new ConnectionInfoProvider();
        var calls = 0;
        provider.ConnectionInfoUpdated += (_, _) =>
        {
            if (++calls == 1)
            {
                throw new InvalidOperationException();
            }
        };

        Assert.Throws<InvalidOperationException>(() => tokens.Refresh(1));
        tokens.Refresh(2);

        Assert.Equal(2, calls);
    }

    private static Dictionary<string, string> Query(string url)
    {
        var question = url.IndexOf('?');
        return url[(question + 1)..].Split('&').Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x[1]);
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 200 && !condition(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(condition());
    }

    private sealed class TestSocketServerManager : ISocketServerManager
    {
        public int Port { get; set; }

        public int StaticPort { get; set; }
    }

    private sealed class TestInstantMessageProvider : IInstantMessageProvider
    {
        public string? CurrentUserId { get; set; }
    }

    private sealed class TestTokenProvider : IQrcodeTokenProvider
    {
        private short _token;

        public int Updates { get; private set; }

        public event EventHandler? TokenRefreshed;

        public short GetCurrentToken() => _token;

        public void UpdateToken()
        {
            Updates++;
            _token = 1;
        }

        public void Refresh(short token)
        {
            _token = token;
            TokenRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
