// Stand-in for Sytazo.Net.WebServices: sends requests over HTTP to its host, runs the request and
// response filters, tries backup hosts, and fills the typed response from the body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using HttpRequest = Sytazo.Net.Http.HttpRequest;
using HttpResponse = Sytazo.Net.Http.HttpResponse;

namespace Sytazo.Net.WebServices
{
    public class WebService
    {
        private const int MaxBackupAttempts = 3;

        private static readonly HttpClient Client = new(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true })
        {
            Timeout = TimeSpan.FromSeconds(30),
        };

        private readonly List<object> _requestFilters = new();
        private readonly List<IHttpResponseFilter> _responseFilters = new();

        public WebService() : this(new WebServiceSettings())
        {
        }

        public WebService(WebServiceSettings settings)
        {
            Settings = settings;
        }

        public WebServiceSettings Settings { get; }

        public string Host { get; set; } = string.Empty;

        public void AddRequestFilter(IHttpRequestFilter filter) => _requestFilters.Add(filter);

        public void AddRequestAsyncFilter(IHttpRequestAsyncFilter filter) => _requestFilters.Add(filter);

        public void AddResponseFilter(IHttpResponseFilter filter) => _responseFilters.Add(filter);

        public Task<TResponse> GetAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
            => SendAsync<TResponse>(request, RequestMethods.Get, null, CancellationToken.None);

        public Task<TResponse> PostAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
            => SendAsync<TResponse>(request, RequestMethods.Post, null, CancellationToken.None);

        public Task<TResponse> UploadFileAsync<TResponse>(string filePath, HttpRequest request, string fileKey = "file")
            where TResponse : HttpResponse, new()
            => UploadFileAsync<TResponse>(filePath, request, null, fileKey);

        public Task<TResponse> UploadFileAsync<TResponse>(string filePath, HttpRequest request, IProgress<UploadProgress>? uploadProgress, string fileKey = "file")
            where TResponse : HttpResponse, new()
            => SendAsync<TResponse>(request, RequestMethods.Post, () => BuildUploadContent(filePath, request, fileKey, uploadProgress), CancellationToken.None);

        public Task<TResponse> UploadFileAsync<TResponse>(string filePath, UploadFileRequest uploadFileRequest, IProgress<UploadProgress>? uploadProgress,
            CancellationToken cancellationToken, string fileKey = "file")
            where TResponse : HttpResponse, new()
            => SendAsync<TResponse>(uploadFileRequest, RequestMethods.Post, () => BuildUploadContent(filePath, uploadFileRequest, fileKey, uploadProgress), cancellationToken);

        public async Task<long> GetResponseContentLength(HttpRequest request)
        {
            request.ResolvedUrl = ResolveUrl(request, Host);
            using var message = new HttpRequestMessage(HttpMethod.Head, request.GetRequestUrl());
            using var response = await Client.SendAsync(message).ConfigureAwait(false);
            return response.Content.Headers.ContentLength ?? -1;
        }

        /// <summary>
        /// Saves the body of a GET to the request's file, reporting the bytes received.
        /// </summary>
        public Task<HttpResponse> DownloadFileAsync(DownloadFileRequest request, IProgress<DownloadProgress>? progress, CancellationToken cancellationToken)
            => DownloadFileAsync<HttpResponse>(request, progress, cancellationToken);

        public async Task<TResponse> DownloadFileAsync<TResponse>(DownloadFileRequest request, IProgress<DownloadProgress>? progress, CancellationToken cancellationToken)
            where TResponse : HttpResponse, new()
        {
            request.ResolvedUrl = ResolveUrl(request, Host);
            try
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                if (request.TimeOut > 0)
                {
                    timeout.CancelAfter(request.TimeOut);
                }

                using var response = await Client.GetAsync(request.GetRequestUrl(), HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    return new TResponse { StatusCode = response.StatusCode, Url = request.Url };
                }

                var total = response.Content.Headers.ContentLength ?? -1;
                await using var source = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
                await using var target = File.Create(request.FilePath);
                var buffer = new byte[81920];
                long current = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                    current += read;
                    progress?.Report(new DownloadProgress(current, total));
                }

                return new TResponse { StatusCode = response.StatusCode, Url = request.Url };
            }
            catch (Exception ex)
            {
                return new TResponse { Error = ex, Url = request.Url };
            }
        }

        private async Task<TResponse> SendAsync<TResponse>(HttpRequest request, RequestMethods defaultMethod, Func<HttpContent>? content,
            CancellationToken cancellationToken) where TResponse : HttpResponse, new()
        {
            request.Method = request.GetType().GetCustomAttribute<RequestAttribute>()?.Method ?? defaultMethod;
            var context = new HttpRequestHostBackupContext(Host);
            request.ResolvedUrl = ResolveUrl(request, context.Host);

            foreach (var filter in _requestFilters)
            {
                if (filter is IHttpRequestFilter syncFilter)
                {
                    syncFilter.Handle(request);
                }
                else if (filter is IHttpRequestAsyncFilter asyncFilter)
                {
                    await asyncFilter.HandleAsync(request).ConfigureAwait(false);
                }
            }

            var handler = Settings.HostBackupFilter?.BuildHandler(context);
            if (handler != null && await handler.TryGetBackupContext(context).ConfigureAwait(false))
            {
                request.ResolvedUrl = ResolveUrl(request, context.Host);
            }

            var response = await SendOnceAsync<TResponse>(request, content, cancellationToken).ConfigureAwait(false);
            for (var attempt = 0; handler != null && attempt < MaxBackupAttempts && ((int)response.StatusCode == 0 || (int)response.StatusCode >= 500); attempt++)
            {
                if (!await handler.TryGetNextBackupContext(new HttpWebResponseWrapper(), context).ConfigureAwait(false))
                {
                    break;
                }

                request.ResolvedUrl = ResolveUrl(request, context.Host);
                response = await SendOnceAsync<TResponse>(request, content, cancellationToken).ConfigureAwait(false);
            }

            foreach (var filter in _responseFilters.Where(f => f.Match(response)))
            {
                filter.Handle(request, response);
            }

            return response;
        }

        private static async Task<TResponse> SendOnceAsync<TResponse>(HttpRequest request, Func<HttpContent>? content, CancellationToken cancellationToken)
            where TResponse : HttpResponse, new()
        {
            var url = request.GetRequestUrl();
            try
            {
                using var message = new HttpRequestMessage(request.Method == RequestMethods.Post ? HttpMethod.Post : HttpMethod.Get, url);
                if (content != null)
                {
                    message.Content = content();
                }
                else if (request.Method == RequestMethods.Post && request is JsonRequest jsonRequest)
                {
                    message.Content = new ByteArrayContent(jsonRequest.GetRequestData());
                    message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
                }

                foreach (var name in request.HeaderCollection.AllKeys)
                {
                    message.Headers.TryAddWithoutValidation(name!, request.HeaderCollection.Get(name));
                }

                if (request.CookieCollection.Count > 0)
                {
                    message.Headers.TryAddWithoutValidation("Cookie",
                        string.Join("; ", request.CookieCollection.Select(c => $"{c.Name}={c.Value}")));
                }

                using var httpResponse = await Client.SendAsync(message, cancellationToken).ConfigureAwait(false);
                var html = await httpResponse.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                var response = new TResponse { StatusCode = httpResponse.StatusCode, Url = url, Html = html };
                if (!string.IsNullOrWhiteSpace(html))
                {
                    try
                    {
                        response.Parse(html);
                    }
                    catch (Exception ex) when (httpResponse.IsSuccessStatusCode)
                    {
                        response.Error = new ParseException(ex.Message, ex);
                    }
                    catch (Exception)
                    {
                        // The body of a failed status is read only when it is the usual envelope.
                    }
                }

                if (!httpResponse.IsSuccessStatusCode && response.Error == null)
                {
                    response.Error = new WebException($"The remote server returned an error: ({(int)httpResponse.StatusCode}) {httpResponse.ReasonPhrase}.",
                        WebExceptionStatus.ProtocolError);
                }

                return response;
            }
            catch (Exception ex)
            {
                return new TResponse { StatusCode = 0, Error = ex, Url = url };
            }
        }

        private static string ResolveUrl(HttpRequest request, string host)
        {
            var url = string.IsNullOrEmpty(request.Url) ? request.Route : request.Url!;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || string.IsNullOrEmpty(host))
            {
                return url;
            }

            if (!host.Contains("://"))
            {
                host = "http://" + host;
            }

            return host.TrimEnd('/') + "/" + url.TrimStart('/');
        }

        private static HttpContent BuildUploadContent(string filePath, HttpRequest request, string fileKey, IProgress<UploadProgress>? uploadProgress)
        {
            var content = new MultipartFormDataContent();
            if (request is UploadFileRequest uploadFileRequest)
            {
                foreach (var field in uploadFileRequest.FormFields ?? new Dictionary<string, string>())
                {
                    content.Add(new StringContent(field.Value), field.Key);
                }

                foreach (var field in uploadFileRequest.HeaderFields ?? new Dictionary<string, string>())
                {
                    request.HeaderCollection.Set(field.Key, field.Value);
                }
            }

            var bytes = File.ReadAllBytes(filePath);
            content.Add(new ByteArrayContent(bytes), string.IsNullOrEmpty(fileKey) ? "file" : fileKey, Path.GetFileName(filePath));
            uploadProgress?.Report(new UploadProgress());
            return content;
        }
    }
}
