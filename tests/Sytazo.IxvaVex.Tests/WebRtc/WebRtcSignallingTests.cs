using Newtonsoft.Json.Linq;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.WebRtc;

/// <summary>
/// 006's signalling between phones over 008's server and 011's client manager. A start with an
/// offer, and whatever reaches MirrorManager, goes on to the WPF mirror window, which doesn't load
/// here: the starts carry no offer, and only what the phones get back is checked.
/// </summary>
[Collection(CommunicationCollection.Name)]
public class WebRtcSignallingTests
{
    private const int WebRtc = 7;
    private readonly CommunicationProgram _program;

    public WebRtcSignallingTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task ProtocolVersionIsAnswered()
    {
        using var phone = await _program.ConnectPhoneAsync("rtc-version");

        await phone.SendAsync(WebRtc, 701, new { }, "t-1");

        var reply = await phone.ReceiveAsync(702);
        Assert.Equal(WebRtc, (int)reply["messageId"]!);
        Assert.Equal("t-1", (string?)reply["traceId"]);
        Assert.Equal(1, (int)reply["content"]!["body"]!["version"]!);
    }

    [Fact]
    public async Task TheSessionIsHeldByItsSenderUntilItEndsIt()
    {
        using var owner = await _program.ConnectPhoneAsync("rtc-owner");
        using var other = await _program.ConnectPhoneAsync("rtc-other");

        var started = await StartAsync(owner, "t-1");
        var refused = await StartAsync(other, "t-2", "v=0");
        // Candidates, orientation and end of a phone that holds no session change nothing.
        await other.SendAsync(WebRtc, 713, new { candidates = new[] { "candidate:1 1 udp 1 192.0.2.1 5000 typ host" } });
        await other.SendAsync(WebRtc, 721, new { orientation = 3 });
        await other.SendAsync(WebRtc, 715, new { });
        var stillRefused = await StartAsync(other, "t-3", "v=0");
        await EndAsync(owner);
        var taken = await StartAsync(other, "t-4");
        await EndAsync(other);

        Assert.Equal(-1, (int)started["code"]!);
        Assert.Equal((-3, "t-2"), ((int)refused["code"]!, (string?)refused["traceId"]));
        Assert.False(string.IsNullOrEmpty((string?)refused["reason"]));
        Assert.Equal(-3, (int)stillRefused["code"]!);
        Assert.Equal(-1, (int)taken["code"]!);
    }

    [Fact]
    public async Task TheOwnersDisconnectFreesTheSession()
    {
        using var other = await _program.ConnectPhoneAsync("rtc-other");
        var owner = await _program.ConnectPhoneAsync("rtc-owner");
        Assert.Equal(-1, (int)(await StartAsync(owner, "t-1"))["code"]!);

        owner.Dispose();

        // 011 notices the disconnect on its own time: other phones are refused until then.
        for (var start = DateTime.UtcNow; (int)(await StartAsync(other, "t-2"))["code"]! == -3; await Task.Delay(50))
        {
            Assert.True(DateTime.UtcNow - start < CommunicationProgram.Wait, "The session is still held.");
        }

        await EndAsync(other);
    }

    private static async Task<JToken> StartAsync(Phone phone, string traceId, string? offer = null)
    {
        await phone.SendAsync(WebRtc, 711, new { offer }, traceId);
        return (await phone.ReceiveAsync(712))["content"]!["body"]!;
    }

    /// <summary>
    /// Ends the phone's session; the version request after it returns once the end is handled.
    /// </summary>
    private static async Task EndAsync(Phone phone)
    {
        await phone.SendAsync(WebRtc, 715, new { });
        await phone.RequestAsync(WebRtc, 701, 702, new { });
    }
}
