using Newtonsoft.Json;
using Sytazo.Composition;
using Sytazo.InstantMessaging.DataModel;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.CommonAssistant.Messages;
using Sytazo.IxvaVex.Communication.IM;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.InstantMessaging;

// The program's start with 008's dispatcher and 011's ClientManager. InstantMessagingStartup needs
// WPF, so each test joins the provider and the manager as it does, and disposes the provider: the
// process holds one ImService at a time.
[Collection(CommunicationCollection.Name)]
public class InstantMessagingProviderTests
{
    private readonly CommunicationProgram _program;

    public InstantMessagingProviderTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task ProviderConnectsAndReportsTheUserIdForTheQrCode()
    {
        using var provider = Start(imHost: "127.0.0.1");
        var connected = new TaskCompletionSource();
        provider.ImService.Connected += (_, _) => connected.TrySetResult();

        Assert.True(provider.InitializeConnect("pc-1"));

        await connected.Task.WaitAsync(CommunicationProgram.Wait);
        Assert.Equal("pc-1", Container.Current.Get<IInstantMessageProvider>().CurrentUserId);
    }

    // Without an IM host the connection is not started, and the QR code gets no user id.
    [Fact]
    public void ProviderWithoutAHostReportsNoUserId()
    {
        using var provider = Start(imHost: null);

        Assert.False(provider.InitializeConnect("pc-2"));
        Assert.Null(Container.Current.Get<IInstantMessageProvider>().CurrentUserId);
    }

    // The stand-in delivers commands to this PC's own user back to it, so the PC plays the phone:
    // its handshake reaches 011 through the bridge, and 011's answer comes back over IM the same way.
    [Fact]
    public async Task HandshakeOverIMIsAnsweredOverIMAndEndsWithTheConnection()
    {
        using var provider = Start(imHost: "127.0.0.1");
        var connected = new TaskCompletionSource();
        provider.ImService.Connected += (_, _) => connected.TrySetResult();
        var answered = new TaskCompletionSource<(ICommunicationClient Client, ResponseShakeHandsMessageBody Body)>();
        Container.Current.Get<IMessageDispatcher>().RegisterMessageType<ResponseShakeHandsMessageBody>(99999, 9002, (c, m) => answered.TrySetResult((c, m.Body)));
        new IMCommunicationManager().Run();
        provider.InitializeConnect("pc-3");
        await connected.Task.WaitAsync(CommunicationProgram.Wait);

        var token = Container.Current.Get<IQrcodeTokenProvider>().GetCurrentToken();
        var handshake = JsonConvert.SerializeObject(new { messageId = 99999, fromAppCode = "SIAVelsatecApp", content = new { id = 9001, body = new { ClientName = "phone", ClientId = "9", Uid = "im-phone", Token = token } } });
        Assert.Equal(0, provider.ImService.SendSingleCommand(handshake, new List<PlatformType> { PlatformType.Windows }).code);

        var (client, body) = await answered.Task.WaitAsync(CommunicationProgram.Wait);
        Assert.Equal((5, 0), (body.Protocol, body.Result));
        var clients = Container.Current.Get<IClientManager>();
        Assert.Equal("im-phone", clients.GetByCommunicationClient(client)?.Uid);

        provider.Dispose();
        Assert.False(client.Connected);
        Assert.Null(clients.GetByCommunicationClient(client));
    }

    private InstantMessagingProvider Start(string? imHost)
    {
        _program.Configs.SetValue("IM.ImHost", imHost);
        _program.Configs.SetValue("IM.AppId", "app");
        var provider = new InstantMessagingProvider();
        Container.Current.Set<IInstantMessageProvider>(() => provider);
        return provider;
    }
}
