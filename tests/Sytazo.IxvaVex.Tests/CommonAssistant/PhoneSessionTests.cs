using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.CommonAssistant;

[Collection(CommunicationCollection.Name)]
public class PhoneSessionTests
{
    private readonly CommunicationProgram _program;

    public PhoneSessionTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task PhoneWithTheQrTokenShakesHandsAndIsAnsweredItsHeartbeat()
    {
        var clients = Container.Current.Get<IClientManager>();
        var added = new TaskCompletionSource<IClient>();
        clients.ClientChanged += (_, e) =>
        {
            if (e.AddedClients.Length > 0) added.TrySetResult(e.AddedClients[0]);
        };
        var token = Container.Current.Get<IQrcodeTokenProvider>().GetCurrentToken();
        using var phone = await Phone.ConnectAsync(Container.Current.Get<ISocketServerManager>().StaticPort);

        var reply = await phone.RequestAsync(99999, 9001, 9002, new { ClientName = "phone", ClientId = "7", Uid = "u7", Token = token });
        var heartbeat = await phone.RequestAsync(99999, 9003, 9004, null);

        Assert.Equal(5, (int)reply["content"]!["body"]!["Protocol"]!);
        Assert.Equal(0, (int)reply["content"]!["body"]!["Result"]!);
        Assert.Equal(Environment.MachineName, (string?)reply["content"]!["body"]!["ClientName"]);
        Assert.Equal(99999, (int)heartbeat["messageId"]!);
        var client = await added.Task.WaitAsync(CommunicationProgram.Wait);
        Assert.Equal(("u7", "phone"), (client.Uid, client.Name));
        // The mirroring, booth and remote-control assistants all serve the SIA phone app.
        Assert.True(client.Type == ClientType.Mini && client.Type == ClientType.Collection && client.Type == ClientType.MOBILE);
        Assert.Same(client, clients.GetByCommunicationClient(client.CommunicationClient));
    }

    [Fact]
    public async Task WrongTokenIsRefusedAndTheConnectionClosed()
    {
        var token = Container.Current.Get<IQrcodeTokenProvider>().GetCurrentToken();
        using var phone = await Phone.ConnectAsync(Container.Current.Get<ISocketServerManager>().StaticPort);

        var reply = await phone.RequestAsync(99999, 9001, 9002, new { ClientName = "phone", ClientId = "8", Uid = "u8", Token = (short)(token + 1) });
        var disconnect = await phone.ReceiveAsync(9008);

        Assert.Equal(1, (int)reply["content"]!["body"]!["Result"]!);
        Assert.Equal((int)DisconnectReason.InvalidToken, (int)disconnect["content"]!["body"]!["Reason"]!);
        await phone.Stopped.WaitAsync(CommunicationProgram.Wait);
        Assert.DoesNotContain(Container.Current.Get<IClientManager>().GetClients(), c => c.Uid == "u8");
    }

    [Fact]
    public async Task MessageBeforeTheHandshakeIsRefusedAndTheConnectionClosed()
    {
        using var phone = await _program.ConnectPhoneAsync(shakeHands: false);

        await phone.SendAsync(99999, 9009, null);
        var disconnect = await phone.ReceiveAsync(9008);

        Assert.Equal((int)DisconnectReason.NoHandshake, (int)disconnect["content"]!["body"]!["Reason"]!);
        await phone.Stopped.WaitAsync(CommunicationProgram.Wait);
    }

    [Fact]
    public async Task OutOfClassEventFromTheHubDisconnectsEveryPhone()
    {
        using var phone = await _program.ConnectPhoneAsync();

        // The SSE stream and the subscription are set up when the client manager first gets the UDI client; publish until they are in.
        var receiving = phone.ReceiveAsync(9008);
        while (!receiving.IsCompleted)
        {
            _program.Hub.Publish("/v1/velsatec/launcher/onekey/outofclass", "{}");
            await Task.WhenAny(receiving, Task.Delay(100));
        }

        var disconnect = await receiving;
        Assert.Equal((int)DisconnectReason.Normal, (int)disconnect["content"]!["body"]!["Reason"]!);
        await phone.Stopped.WaitAsync(CommunicationProgram.Wait);
    }
}
