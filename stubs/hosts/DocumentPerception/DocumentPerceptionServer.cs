// Replacement for the document-perception service: keeps the synced pages of each document, "perceives" a
// started page (every synced page gets a result) and tells the requesting client through its own pipe.
using System.Collections.Concurrent;
using dotnetCampus.Ipc.Context;
using dotnetCampus.Ipc.IpcRouteds.DirectRouteds;
using dotnetCampus.Ipc.Pipes;
using Taldevan.DocumentPerception.Communication;
using static Taldevan.DocumentPerception.Communication.IpcConstValues;

namespace Hosts.DocumentPerception;

public sealed class DocumentPerceptionServer : IDisposable
{
    private readonly JsonIpcDirectRoutedProvider _provider;
    private readonly ConcurrentDictionary<string, Document> _documents = new();

    public DocumentPerceptionServer(string pipeName)
    {
        _provider = new JsonIpcDirectRoutedProvider(new IpcProvider(pipeName, new IpcConfiguration { AutoReconnectPeers = true }));
        _provider.AddRequestHandler<QueryDocumentInfoRequest, QueryDocumentInfoResponse>(FetchDocumentInfosRoutedPath, FetchAsync);
        _provider.AddRequestHandler<SyncDocumentPagesRequest, SyncDocumentPagesResponse>(SyncDocumentPagesRoutedPath, SyncAsync);
        _provider.AddRequestHandler<StartDocumentPerceptionRequest, StartDocumentPerceptionResponse>(StartDocumentPerceptionRoutedPath, StartAsync);
        _provider.AddRequestHandler<ShowDocumentPerceptionResultRequest, ShowDocumentPerceptionResultResponse>(ShowDocumentPerceptionResultRoutedPath, ShowAsync);
        _provider.StartServer();
    }

    /// <summary>
    /// The last request to show a result window, or null.
    /// </summary>
    public ShowDocumentPerceptionResultRequest? LastShown { get; private set; }

    /// <summary>
    /// Forgets the document's pages and asks the client that last used it to start over.
    /// </summary>
    public async Task RestartAsync(string documentId)
    {
        if (_documents.TryRemove(documentId, out var document) && document.PeerName is { } peerName)
        {
            var client = await _provider.GetAndConnectClientAsync(peerName);
            await client.NotifyAsync(RestartDocumentPerceptionRoutedPath, new RestartDocumentPerceptionInfo { DocumentId = documentId });
        }
    }

    private Task<QueryDocumentInfoResponse> FetchAsync(QueryDocumentInfoRequest request, JsonIpcDirectRoutedContext context)
    {
        var document = GetDocument(request.DocumentId, context);
        Console.WriteLine($"[Fetch] {request}");
        return Task.FromResult(new QueryDocumentInfoResponse
        {
            Success = true,
            Data = new DocumentInfo { PageInfos = document.Pages.Values.OrderBy(p => p.ImageIndex).ToList() },
        });
    }

    private Task<SyncDocumentPagesResponse> SyncAsync(SyncDocumentPagesRequest request, JsonIpcDirectRoutedContext context)
    {
        Console.WriteLine($"[Sync] {request}");
        var pages = request.PageInfos ?? Array.Empty<DocumentPageInfo>();
        if (pages.FirstOrDefault(p => !File.Exists(p.ImagePath)) is { } missing)
        {
            return Task.FromResult(new SyncDocumentPagesResponse { Message = $"Image of page {missing.ImageIndex} not found." });
        }

        var document = GetDocument(request.DocumentId, context);
        var synced = pages.Select(p => new DocumentPageInfo
        {
            ImageIndex = p.ImageIndex,
            ImagePath = p.ImagePath,
            ImageUrl = new Uri(Path.GetFullPath(p.ImagePath)).AbsoluteUri,
        }).ToList();
        foreach (var page in synced)
        {
            document.Pages[page.ImageIndex] = page;
        }

        return Task.FromResult(new SyncDocumentPagesResponse { Success = true, PageInfos = synced });
    }

    private Task<StartDocumentPerceptionResponse> StartAsync(StartDocumentPerceptionRequest request, JsonIpcDirectRoutedContext context)
    {
        Console.WriteLine($"[Start] {request}");
        if (!_documents.TryGetValue(request.DocumentId, out var document))
        {
            return Task.FromResult(new StartDocumentPerceptionResponse { Message = "Unknown document." });
        }

        var pages = (request.PageInfos ?? Array.Empty<DocumentPageInfo>())
            .Select(p => document.Pages.GetValueOrDefault(p.ImageIndex)).ToList();
        if (pages.Count == 0 || pages.Contains(null))
        {
            return Task.FromResult(new StartDocumentPerceptionResponse { Message = "Page not synced." });
        }

        document.PeerName = context.PeerName;
        _ = Task.Run(async () =>
        {
            var client = await _provider.GetAndConnectClientAsync(context.PeerName);
            foreach (var page in pages)
            {
                document.Perceived[page!.ImageIndex] = true;
                await client.NotifyAsync(DocumentPerceptionStatusChangedRoutedPath,
                    new DocumentPerceptionStatusChangedInfo { DocumentId = request.DocumentId, PageInfo = page, HasResult = true });
            }
        });
        return Task.FromResult(new StartDocumentPerceptionResponse { Success = true });
    }

    private Task<ShowDocumentPerceptionResultResponse> ShowAsync(ShowDocumentPerceptionResultRequest request, JsonIpcDirectRoutedContext context)
    {
        Console.WriteLine($"[Show] {request}");
        var hasResult = _documents.TryGetValue(request.DocumentId, out var document)
            && request.PageInfos?.Any(p => document.Perceived.ContainsKey(p.ImageIndex)) == true;
        if (hasResult)
        {
            LastShown = request;
        }

        return Task.FromResult(new ShowDocumentPerceptionResultResponse { Success = hasResult, Message = hasResult ? null : "No result." });
    }

    private Document GetDocument(string documentId, JsonIpcDirectRoutedContext context)
    {
        var document = _documents.GetOrAdd(documentId, _ => new Document());
        document.PeerName = context.PeerName;
        return document;
    }

    public void Dispose() => _provider.IpcProvider.Dispose();

    private sealed class Document
    {
        public string? PeerName { get; set; }

        public ConcurrentDictionary<int, DocumentPageInfo> Pages { get; } = new();

        public ConcurrentDictionary<int, bool> Perceived { get; } = new();
    }
}
