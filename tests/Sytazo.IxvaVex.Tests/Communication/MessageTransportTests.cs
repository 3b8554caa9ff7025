using System.Net;
using System.Net.Sockets;
using MQTTnet.Server;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Sytazo.IxvaVex.Communication.SocketServer;

namespace Sytazo.IxvaVex.Tests.Communication;

[Collection(CommunicationCollection.Name)]
public class MessageTransportTests
{
    private readonly CommunicationProgram _program;

    public MessageTransportTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task UnknownMessageIsAnsweredWithContentIdMinusOne()
    {
        using var phone = await _program.ConnectPhoneAsync();

        await phone.SendAsync(4242, 17, new { any = 1 }, traceId: "t-1");
        var reply = await phone.ReceiveAsync(-1);

        Assert.Equal(4242, (int)reply["messageId"]!);
        Assert.Equal("t-1", (string?)reply["traceId"]);
        Assert.Equal(17, (int)reply["content"]!["body"]!["id"]!);
    }

    [Fact]
    public void SecondContentIdRegistrationIsRefused()
    {
        var dispatcher = Container.Current.Get<IMessageDispatcher>();

        Assert.Throws<InvalidOperationException>(() => dispatcher.RegisterMessageType<object>(99999, 9001, (_, _) => { }));
    }

    [Fact]
    public async Task StaticPortIsTheOneBoundWhenTheFirstIsTaken()
    {
        var first = Container.Current.Get<ISocketServerManager>().StaticPort;

        // The program's server holds one static port already; a second manager falls back to the next.
        var second = new SocketServerManager();
        using var probe = new TcpClient();
        await probe.ConnectAsync(IPAddress.Loopback, second.StaticPort);

        Assert.NotEqual(first, second.StaticPort);
        Assert.Contains(second.StaticPort, new[] { 49638, 14384, 7425 });
    }

    [Fact]
    public async Task MqttMessageWithNonAsciiTextMakesTheRoundTripThroughTheBroker()
    {
        var port = FreePort();
        _program.Configs.SetValue("Mqtt.ServerHost", "127.0.0.1");
        _program.Configs.SetValue("Mqtt.ServerPort", port.ToString());
        _program.Configs.SetValue("Mqtt.UseTls", "false");
        var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
            .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
        using var broker = new MqttServerFactory().CreateMqttServer(options);
        await broker.StartAsync();
        var dispatcher = Container.Current.Get<IMqttMessageDispatcher>();
        var received = new TaskCompletionSource<MqttMessage>();

        Assert.True(await dispatcher.RegisterMessageAsync("/iwb/request/IxvaVex/板书", m => received.TrySetResult(m)));
        Assert.True(await dispatcher.PublishMessageAsync(new MqttMessage { Method = "板书", TraceId = dispatcher.CreateTraceId(), Data = "你好，世界" }));

        var message = await received.Task.WaitAsync(CommunicationProgram.Wait);
        Assert.Equal("你好，世界", message.Data?.ToString());
        Assert.True(await dispatcher.UnsubscribeAsync("/iwb/request/IxvaVex/板书"));
        await broker.StopAsync();
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
