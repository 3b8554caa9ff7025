// Replacement for the cloud and telemetry endpoints the Foundation jobs call: upload policy and
// CStore upload, PC module check, school licence status, hot questions and feedback, ES and
// event-report sinks.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Hosts.Cloud;

/// <summary>
/// A small HTTP server on 127.0.0.1 answering the routes the Foundation jobs call, recording every
/// request it gets. Tests start it in-process on a free port.
/// </summary>
public sealed class CloudHost : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly CancellationTokenSource _stop = new();

    public CloudHost(int port = 0)
    {
        Port = port == 0 ? GetFreePort() : port;
        _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
    }

    public int Port { get; }

    public string Address => $"http://127.0.0.1:{Port}";

    public ConcurrentQueue<ReceivedRequest> Requests { get; } = new();

    /// <summary>
    /// Tokens whose PC modules are enabled.
    /// </summary>
    public ISet<string> EntitledTokens { get; } = new HashSet<string>();

    /// <summary>
    /// The school's AI-teaching licence per token, answered as "data" of the ai-prepare-teaching
    /// status route; other tokens get { code = 1, hasAuth = false }.
    /// </summary>
    public ConcurrentDictionary<string, object> SchoolAuth { get; } = new();

    /// <summary>
    /// The HTTP status the ES sink answers with (200 accepts the data).
    /// </summary>
    public int EsReportStatus { get; set; } = 200;

    /// <summary>
    /// When set, the hot-questions route answers with this business error message (error_code 1).
    /// </summary>
    public string? HotQuestionsError { get; set; }

    /// <summary>
    /// The files the store received, by key.
    /// </summary>
    public ConcurrentDictionary<string, byte[]> StoredFiles { get; } = new();

    public void Start()
    {
        _listener.Start();
        _ = Task.Run(LoopAsync);
    }

    public IEnumerable<ReceivedRequest> RequestsTo(string path) => Requests.Where(r => r.Path == path);

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Close();
    }

    private async Task LoopAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception) when (_stop.IsCancellationRequested || !_listener.IsListening)
            {
                return;
            }

            _ = Task.Run(() => HandleAsync(context));
        }
    }

    private async Task HandleAsync(HttpListenerContext context)
    {
        var request = context.Request;
        using var buffer = new MemoryStream();
        await request.InputStream.CopyToAsync(buffer).ConfigureAwait(false);
        var cookies = (request.Headers["Cookie"] ?? string.Empty)
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(c => c.Split('=', 2))
            .Where(c => c.Length == 2)
            .GroupBy(c => c[0])
            .ToDictionary(g => g.Key, g => g.Last()[1]);
        var received = new ReceivedRequest(request.HttpMethod, request.Url!.AbsolutePath, request.QueryString, request.Headers, cookies, buffer.ToArray());
        Requests.Enqueue(received);

        var (status, body) = Route(received, request.ContentType);
        var bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        await context.Response.OutputStream.WriteAsync(bytes).ConfigureAwait(false);
        context.Response.Close();
    }

    private (int Status, string Body) Route(ReceivedRequest request, string? contentType)
    {
        switch (request.Method, request.Path)
        {
            case ("POST", "/api/v2/upload/attachment/public/policy"):
                return Json(new
                {
                    error_code = 0,
                    message = "ok",
                    Data = new
                    {
                        PolicyList = new object[]
                        {
                            new { Priority = 2, UploadUrl = $"{Address}/cstore/unused", FormFields = new Dictionary<string, string>(), HeaderFields = new Dictionary<string, string>() },
                            new { Priority = 1, UploadUrl = $"{Address}/cstore/upload", FormFields = new Dictionary<string, string> { ["policy"] = "loopback-policy" },
                                HeaderFields = new Dictionary<string, string> { ["x-store-meta"] = "loopback" } },
                        }
                    }
                });
            case ("POST", "/cstore/upload"):
                return StoreFile(request, contentType);
            case ("GET", "/api/v1/pcmodule/check"):
                var enabled = request.Headers["token"] is { } token && EntitledTokens.Contains(token);
                return Json(new
                {
                    code = 0,
                    message = "success",
                    statusCode = 200,
                    data = new
                    {
                        norvavanScreenPerceptionEntrance = new { name = "norvavanScreenPerceptionEntrance", enable = enabled },
                        norvavanScreenPerceptionDeviceEntrance = new { name = "norvavanScreenPerceptionDeviceEntrance", enable = enabled },
                    }
                });
            case ("GET", "/api/v2/auth/mf/lms/ai-prepare-teaching/status"):
                var schoolAuth = request.Headers["token"] is { } schoolToken && SchoolAuth.TryGetValue(schoolToken, out var auth)
                    ? auth
                    : new { code = 1, hasAuth = false };
                return Json(new { code = 0, message = "success", data = schoolAuth });
            case ("GET", "/api/v1/feedback/hot-questions"):
                return HotQuestionsError is { } error
                    ? Json(new { error_code = 1, message = error })
                    : Json(new
                    {
                        error_code = 0,
                        message = "ok",
                        data = Enumerable.Range(1, 4).Select(i => new { id = i.ToString(), name = $"Question {i}", url = $"{Address}/help/{i}" })
                    });
            case ("POST", "/api/v1/feedback"):
                return Json(new { error_code = 0, message = "ok" });
            case ("POST", "/grail/api/report/raw"):
                return EsReportStatus == 200 ? Json(new { code = 0, message = "" }) : (EsReportStatus, "{\"message\":\"sink failure\"}");
            case ("POST", "/api/v1/events"):
                return Json(new { code = 0 });
            default:
                return (404, "{\"error_code\":404,\"message\":\"not found\"}");
        }
    }

    private (int, string) StoreFile(ReceivedRequest request, string? contentType)
    {
        var boundary = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
        if (boundary.Length == 0)
        {
            return Json(new { code = 400, message = "not multipart" });
        }

        var fields = new Dictionary<string, string>();
        byte[]? file = null;
        foreach (var part in SplitMultipart(request.Body, boundary))
        {
            var name = Regex.Match(part.Header, "name=\"?([^\";]+)\"?").Groups[1].Value;
            if (part.Header.Contains("filename", StringComparison.OrdinalIgnoreCase))
            {
                file = part.Content;
            }
            else
            {
                fields[name] = Encoding.UTF8.GetString(part.Content);
            }
        }

        if (file is null || !fields.TryGetValue("key", out var key) || fields.GetValueOrDefault("policy") != "loopback-policy")
        {
            return Json(new { code = 403, message = "missing file, key or policy" });
        }

        StoredFiles[key] = file;
        return Json(new { code = 0, message = "", downloadUrl = $"{Address}/cstore/files/{Uri.EscapeDataString(key)}" });
    }

    private static IEnumerable<(string Header, byte[] Content)> SplitMultipart(byte[] body, string boundary)
    {
        var text = Encoding.Latin1.GetString(body);
        foreach (var section in text.Split("--" + boundary).Skip(1))
        {
            if (section.StartsWith("--", StringComparison.Ordinal))
            {
                yield break;
            }

            var split = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (split < 0)
            {
                continue;
            }

            var content = section[(split + 4)..];
            if (content.EndsWith("\r\n", StringComparison.Ordinal))
            {
                content = content[..^2];
            }

            yield return (section[..split], Encoding.Latin1.GetBytes(content));
        }
    }

    private static (int, string) Json(object value) => (200, JsonConvert.SerializeObject(value));

    private static int GetFreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
