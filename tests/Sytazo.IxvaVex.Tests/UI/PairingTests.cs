using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Tests.Communication;
using Sytazo.IxvaVex.UI.Connection;

namespace Sytazo.IxvaVex.Tests.UI;

/// <summary>
/// The connection window's QR string against the program's own socket server, token and IM
/// connection, as the startup tasks of 008 and 011 register them.
/// </summary>
[Collection(CommunicationCollection.Name)]
public class PairingTests
{
    private readonly CommunicationProgram _program;

    public PairingTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task PhoneThatScansTheQrCodeConnectsWithItsPortAndToken()
    {
        Container.Current.Set(() => new ConnectionWindowViewModel());
        IConnectionInfoProvider provider = new ConnectionInfoProvider();
        var updated = new TaskCompletionSource<ConnectionInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
        provider.ConnectionInfoUpdated += (_, info) => updated.TrySetResult(info);

        provider.UpdateConnectionInfo();
        var url = (await updated.Task.WaitAsync(CommunicationProgram.Wait)).QrCodeString!;

        var query = url[(url.IndexOf('?') + 1)..].Split('&').Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x[1]);
        var ports = Convert.FromBase64String(query["o"]);
        var token = BitConverter.ToInt16(Convert.FromBase64String(query["e"]), 2);
        Assert.Equal(Container.Current.Get<IInstantMessageProvider>().CurrentUserId ?? string.Empty, query.GetValueOrDefault("d", string.Empty));

        using var phone = await Phone.ConnectAsync(ports[0] << 8 | ports[1]);
        var reply = await phone.RequestAsync(99999, 9001, 9002, new { ClientName = "phone", ClientId = "1", Uid = "u-qr", Token = token });
        Assert.Equal(0, (int)reply["content"]!["body"]!["Result"]!);
        Assert.Equal(Container.Current.Get<Sytazo.IxvaVex.Api.Communication.ISocketServerManager>().Port, ports[2] << 8 | ports[3]);
    }
}
