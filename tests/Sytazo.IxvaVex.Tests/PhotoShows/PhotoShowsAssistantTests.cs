using System.Net;
using System.Net.Sockets;
using System.Text;
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Communication;
using Sytazo.IxvaVex.PhotoShowsAssistant;
using Sytazo.Norvavan.PhotoShows;

namespace Sytazo.IxvaVex.Tests.PhotoShows;

/// <summary>
/// 004 between the phone and the slideshow, as its startup task joins them: phone messages go
/// through the dispatcher to the slideshow's notify bus, and the slideshow's replies go back.
/// </summary>
[Collection(PhotoShowsCollection.Name)]
public sealed class PhotoShowsAssistantTests : IDisposable
{
    private readonly Container _previous = Container.Current;
    private readonly MessageDispatcher _dispatcher = new();
    private readonly PhoneSessions _sessions = new();
    private readonly IPhotoShowsNotify _notify;

    public PhotoShowsAssistantTests()
    {
        Container.Current = new Container();
        Container.Current.Set<IPhotoShowsNotify>(() => new PhotoShowsNotify());
        Container.Current.Set<IMessageDispatcher>(() => _dispatcher);
        Container.Current.Set<IClientManager>(() => _sessions);
        _notify = Container.Current.Get<IPhotoShowsNotify>();
        CurrentClientHelper.UnlockCurrentClient();
    }

    public void Dispose()
    {
        CurrentClientHelper.UnlockCurrentClient();
        Container.Current = _previous;
    }

    private static string PhoneMessage(int id, string traceId, string body) =>
        $"{{\"messageId\":{MessageTypeGroup.PhotoShows},\"content\":{{\"id\":{id},\"body\":{body}}},\"traceId\":\"{traceId}\"}}";

    // The photo-show registers (PhotoShowsFrom*Register) declare the WPF WindowState in their
    // messages, so they cannot load here; the annotation registers take the same path.
    [Fact]
    public void AnnotatingFromTheLockedPhoneReachesTheSlideshowAndItsReplyGoesBack()
    {
        _ = new AnnotationFromMobileRegister();
        _ = new AnnotationFromPhotoShowsRegister();
        var phone = new PhoneClient("phone-a");
        _sessions.Add(phone);
        CurrentClientHelper.LockCurrentClient(phone);
        var started = new List<string>();
        // The slideshow view model's part: it starts annotating and replies with the trace id.
        _notify.NotifyFromOther.RegisterNotify<NotifyInfo>("StartAnnotating", e =>
        {
            started.Add(e.TraceID);
            MobileMessageReplyingExtensions.AnnotationReply("ReplyStartAnnotating", e.TraceID);
        });

        _dispatcher.DispatchMessage(phone, PhoneMessage(401, "t1", "{}"));

        Assert.Equal(new[] { "t1" }, started);
        var reply = Assert.Single(phone.Sent);
        Assert.Equal(441, (int)reply["content"]!["id"]!);
        Assert.Equal("t1", (string?)reply["traceId"]);
        Assert.Equal(0, (int)reply["content"]!["body"]!["code"]!);
    }

    [Fact]
    public void APhoneThatDoesNotHoldTheLockGetsNotCurrentClientAndTheSlideshowIsLeftAlone()
    {
        _ = new AnnotationFromMobileRegister();
        var locked = new PhoneClient("phone-a");
        var other = new PhoneClient("phone-b");
        _sessions.Add(locked);
        _sessions.Add(other);
        CurrentClientHelper.LockCurrentClient(locked);
        var started = new List<string>();
        _notify.NotifyFromOther.RegisterNotify<NotifyInfo>("StartAnnotating", e => started.Add(e.TraceID));

        _dispatcher.DispatchMessage(other, PhoneMessage(401, "t1", "{}"));

        Assert.Empty(started);
        Assert.Equal(new[] { PhotoShowsMessageIDs.ReplyNotCurrentClient }, other.SentIds());
        Assert.Equal("t1", (string?)other.Sent[0]["traceId"]);
    }

    [Fact]
    public void SlideshowEventsGoToTheLockedPhone()
    {
        _ = new AnnotationFromPhotoShowsRegister();
        var phone = new PhoneClient("phone-a");
        _sessions.Add(phone);
        CurrentClientHelper.LockCurrentClient(phone);

        _notify.NotifyFromPhotoShows.Notify("SetAnnotationPen", new SetAnnotationPenInfo { Color = "#FFFF0000", Width = 4 });

        Assert.Equal(new[] { PhotoShowsMessageIDs.SetAnnotationPen }, phone.SentIds());
        Assert.Equal("#FFFF0000", (string?)phone.Sent[0]["content"]!["body"]!["color"]);
    }

    [Fact]
    public async Task APhotoIsDownloadedThroughThePhonesTunnel()
    {
        var photo = Encoding.ASCII.GetBytes("photo-bytes");
        using var peer = ServeOnce("200 OK", photo);
        Container.Current.Set<INetworkPenetrationManager>(() => new PhoneTunnel((IPEndPoint)peer.LocalEndpoint));
        var phone = new PhoneClient("phone-a");
        _sessions.Add(phone);
        CurrentClientHelper.LockCurrentClient(phone);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");

        try
        {
            var response = await new NetworkPenetrationDownloadHandler().DownloadAsync("http://phone/photos/1.jpg", file);

            Assert.True(response.Success);
            Assert.Equal(photo, File.ReadAllBytes(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public async Task AnErrorPageFromThePhoneIsNotTakenForThePhoto()
    {
        using var peer = ServeOnce("404 Not Found", Encoding.ASCII.GetBytes("missing"));
        Container.Current.Set<INetworkPenetrationManager>(() => new PhoneTunnel((IPEndPoint)peer.LocalEndpoint));
        var phone = new PhoneClient("phone-a");
        _sessions.Add(phone);
        CurrentClientHelper.LockCurrentClient(phone);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");

        try
        {
            var response = await new NetworkPenetrationDownloadHandler().DownloadAsync("http://phone/photos/1.jpg", file);

            Assert.False(response.Success);
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public async Task WithoutALockedPhoneNothingIsDownloaded()
    {
        var response = await new NetworkPenetrationDownloadHandler().DownloadAsync("http://phone/photos/1.jpg", Path.GetTempFileName());

        Assert.Equal(HttpStatusCode.BadGateway, response.StatusCode);
    }

    /// <summary>
    /// The phone's photo server: answers one HTTP GET.
    /// </summary>
    private static TcpListener ServeOnce(string status, byte[] body)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _ = Task.Run(async () =>
        {
            using var socket = await listener.AcceptTcpClientAsync();
            var stream = socket.GetStream();
            var buffer = new byte[4096];
            var request = new StringBuilder();
            while (!request.ToString().Contains("\r\n\r\n"))
            {
                var read = await stream.ReadAsync(buffer);
                if (read == 0)
                {
                    return;
                }

                request.Append(Encoding.ASCII.GetString(buffer, 0, read));
            }

            var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
            await stream.WriteAsync(head);
            await stream.WriteAsync(body);
        });
        return listener;
    }
}
