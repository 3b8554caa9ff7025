using System.Net;
using System.Net.Sockets;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.CommonAssistant;

[Collection(CommunicationCollection.Name)]
public class CommonMessageTests
{
    private readonly CommunicationProgram _program;

    public CommonMessageTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task PhoneGetsTheIpListAndTheSupportedMessageGroups()
    {
        using var phone = await _program.ConnectPhoneAsync();

        var ips = await phone.RequestAsync(99999, 9009, 9010, null);
        await phone.SendAsync(99999, 9015, null, traceId: "t-15");
        var ids = await phone.ReceiveAsync(9016);

        Assert.NotNull(ips["content"]!["body"]!["IPAddresses"]);
        var groups = ids["content"]!["body"]!["MessageIds"]!.ToObject<string[]>();
        Assert.Contains("99999", groups);
        Assert.Contains(CommunicationTypes.TabletAssistantPipe.ToString(), groups);
        Assert.Equal("t-15", (string?)ids["traceId"]);
        Assert.Equal("t-15", (string?)ids["content"]!["body"]!["TraceID"]);
    }

    [Fact]
    public async Task PenetrationPortTakesThePhonesReverseConnection()
    {
        using var phone = await _program.ConnectPhoneAsync("u-penetration");
        var reply = await phone.RequestAsync(99999, 9011, 9012, null);
        var port = (int)reply["content"]!["body"]!["Port"]!;
        var client = Container.Current.Get<IClientManager>().GetClients().Single(c => c.Uid == "u-penetration");
        var server = Container.Current.Get<INetworkPenetrationManager>().GetByClient(client.CommunicationClient)!;

        var accepting = server.GetTcpClientAsync();
        using var reverse = new TcpClient();
        await reverse.ConnectAsync(IPAddress.Loopback, port);
        using var accepted = await accepting.WaitAsync(CommunicationProgram.Wait);
        // The PC asks the phone's HTTP server over the socket the phone opened.
        await accepted!.GetStream().WriteAsync("GET / HTTP/1.1\r\n\r\n"u8.ToArray());
        var buffer = new byte[3];
        await reverse.GetStream().ReadExactlyAsync(buffer);

        Assert.Equal(port, server.LocalEndPoint.Port);
        Assert.Equal("GET"u8.ToArray(), buffer);
        await phone.SendAsync(99999, 9013, null);
        await WaitUntilRefused(port);
    }

    private static async Task WaitUntilRefused(int port)
    {
        for (var start = DateTime.UtcNow; ; await Task.Delay(50))
        {
            try
            {
                using var probe = new TcpClient();
                await probe.ConnectAsync(IPAddress.Loopback, port);
            }
            catch (SocketException)
            {
                return;
            }

            Assert.True(DateTime.UtcNow - start < CommunicationProgram.Wait, "Still listening.");
        }
    }
}
