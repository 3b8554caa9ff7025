using Hosts.DocumentPerception;
using Taldevan.DocumentPerception.Communication;

namespace Sytazo.IxvaVex.Tests.DocumentPerception;

/// <summary>
/// Runs <see cref="PerceptionClient"/> against the document-perception replacement on pipes of its own.
/// </summary>
public class PerceptionClientTests : IDisposable
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    private readonly string _image = Path.Combine(Path.GetTempPath(), $"perception-{Guid.NewGuid():N}.jpg");

    public PerceptionClientTests()
    {
        IpcConstValues.PerceptionServerCommunicationPipeName = $"perception-server-{Guid.NewGuid():N}";
        File.WriteAllBytes(_image, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
    }

    [Fact]
    public async Task DocumentIsFetchedSyncedPerceivedAndShown()
    {
        using var server = new DocumentPerceptionServer(IpcConstValues.PerceptionServerCommunicationPipeName);
        using var client = NewClient();
        var status = new TaskCompletionSource<DocumentPerceptionStatusChangedInfo>();
        client.DocumentPerceptionStatusChanged += (_, e) => status.TrySetResult(e);

        var fetched = await client.FetchDocumentInfosAsync("doc", 1, "Lesson", "uid", "token");
        var synced = await client.SyncDocumentPagesAsync("doc", 1, "Lesson", "uid", "token",
            new[] { new DocumentPageInfo { ImageIndex = 0, ImagePath = _image } }, 3);
        var started = await client.StartDocumentPerceptionAsync("doc", "uid", "token", "PptService", synced.PageInfos!);
        var changed = await status.Task.WaitAsync(Timeout);
        var shown = await client.ShowDocumentPerceptionResultAsync("doc", new[] { new DocumentPageInfo { ImageIndex = 0 } }, new RelativePoint(0.25, 0.5));
        var refetched = await client.FetchDocumentInfosAsync("doc", 1, "Lesson", "uid", "token");

        Assert.True(fetched.Success);
        Assert.Empty(fetched.Data!.PageInfos!);
        Assert.True(synced.Success);
        Assert.Equal(new Uri(_image).AbsoluteUri, Assert.Single(synced.PageInfos!).ImageUrl);
        Assert.True(started);
        Assert.Equal(("doc", 0, true), (changed.DocumentId, changed.PageInfo.ImageIndex, changed.HasResult));
        Assert.True(shown);
        Assert.Equal(new RelativePoint(0.25, 0.5), server.LastShown!.RelativePoint);
        Assert.Equal(_image, Assert.Single(refetched.Data!.PageInfos!).ImagePath);
    }

    [Fact]
    public async Task RestartNotificationReachesTheClient()
    {
        using var server = new DocumentPerceptionServer(IpcConstValues.PerceptionServerCommunicationPipeName);
        using var client = NewClient();
        var restart = new TaskCompletionSource<RestartDocumentPerceptionInfo>();
        client.RestartDocumentPerception += (_, e) => restart.TrySetResult(e);

        await client.FetchDocumentInfosAsync("doc", 1, "Lesson", "uid", "token");
        await server.RestartAsync("doc");

        Assert.Equal("doc", (await restart.Task.WaitAsync(Timeout)).DocumentId);
    }

    [Fact]
    public async Task ClientBuiltBeforeTheServiceReachesItAndReconnectsAfterARestart()
    {
        using var client = NewClient();
        var first = new DocumentPerceptionServer(IpcConstValues.PerceptionServerCommunicationPipeName);
        var beforeRestart = await client.FetchDocumentInfosAsync("doc", 1, "Lesson", "uid", "token");
        first.Dispose();
        // A restarted service is away for a moment; the client sees its connection close meanwhile.
        await Task.Delay(200);

        using var second = new DocumentPerceptionServer(IpcConstValues.PerceptionServerCommunicationPipeName);
        var afterRestart = await client.FetchDocumentInfosAsync("doc", 1, "Lesson", "uid", "token").WaitAsync(Timeout);

        Assert.True(beforeRestart.Success);
        Assert.True(afterRestart.Success);
    }

    [Fact]
    public async Task StartAndShowReportFailureWhenTheServiceRefuses()
    {
        using var server = new DocumentPerceptionServer(IpcConstValues.PerceptionServerCommunicationPipeName);
        using var client = NewClient();

        var started = await client.StartDocumentPerceptionAsync("unknown", "uid", "token", "PptService", new[] { new DocumentPageInfo { ImageIndex = 0 } });
        var shown = await client.ShowDocumentPerceptionResultAsync("unknown", new[] { new DocumentPageInfo { ImageIndex = 0 } }, null!);

        Assert.False(started);
        Assert.False(shown);
    }

    private static PerceptionClient NewClient() => new($"perception-client-{Guid.NewGuid():N}", () => "PptService");

    public void Dispose() => File.Delete(_image);
}
