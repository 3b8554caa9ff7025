using System.Runtime.CompilerServices;
using System.Text;
using Sytazo.InstantMessaging;
using Sytazo.InstantMessaging.DataModel;

namespace Sytazo.IxvaVex.Tests.InstantMessaging;

// ImService allows one live instance per process: every test disposes its own, and the tests of
// this class run one after another.
public class ImServiceTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    // The stand-in answers before SendSingleCommandAsync returns: the completion must not be lost.
    [Fact]
    public async Task AsyncSingleCommandCompletes()
    {
        using var service = await ConnectAsync("teacher");

        var first = await service.SendSingleCommandAsync("a", new[] { PlatformType.Windows }).WaitAsync(Timeout);
        var second = await service.SendSingleCommandAsync(Encoding.UTF8.GetBytes("b"), "app", new[] { PlatformType.Android }, new[] { "phone" }).WaitAsync(Timeout);

        Assert.Equal(0, first.code);
        Assert.Equal(0, second.code);
        Assert.NotEqual(first.msgid, second.msgid);
    }

    [Fact]
    public async Task RoomCommandOfAJoinedRoomIsReceived()
    {
        using var service = await ConnectAsync("teacher");
        var received = new TaskCompletionSource<IMRoomCommandEventArgs>();
        service.RoomCommandReceived += (_, e) => received.TrySetResult(e);

        Assert.True(service.JoinRoom(7));
        Assert.Equal(0, service.SendRoomCommand(7, Encoding.UTF8.GetBytes("slide 3")).code);

        var args = await received.Task.WaitAsync(Timeout);
        Assert.Equal(7UL, args.RoomId);
        Assert.Equal("slide 3", args.Data);
        Assert.Equal("teacher", args.Sources.Uid);
    }

    [Fact]
    public void RoomCannotBeJoinedBeforeConnecting()
    {
        using var service = new ImService();

        Assert.False(service.JoinRoom(7));
    }

    [Fact]
    public async Task SecondServiceIsRefusedWithoutHarmingTheFirst()
    {
        using var first = await ConnectAsync("teacher");
        var received = new TaskCompletionSource();
        first.SingleCommandReceived += (_, _) => received.TrySetResult();

        ConstructRefused();
        GC.Collect();
        GC.WaitForPendingFinalizers();

        Assert.True(first.IsConnected);
        first.SendSingleCommand("still here", new List<PlatformType> { PlatformType.Windows });
        await received.Task.WaitAsync(Timeout);
        ConstructRefused();

        first.Dispose();
        new ImService().Dispose();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ConstructRefused()
    {
        Assert.Throws<InvalidOperationException>(() => new ImService());
    }

    private static async Task<ImService> ConnectAsync(string userId)
    {
        var service = new ImService();
        var connected = new TaskCompletionSource();
        service.Connected += (_, _) => connected.TrySetResult();
        Assert.True(service.StartConnect(NewInfo(userId)));
        await connected.Task.WaitAsync(Timeout);
        return service;
    }

    private static ConnectInfo NewInfo(string userId) => new()
    {
        ImHost = "127.0.0.1",
        AppId = "app",
        AppCode = "code",
        UserId = userId,
        Token = "token",
        DeviceMac = "AA-BB"
    };
}
