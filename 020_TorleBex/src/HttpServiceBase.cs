/*
 * Wraps an HttpService assembled through a configuration builder, which receives this class's
 * client factory, request filter and response filter. The constructor builds the service from the
 * configured host, and UpdateHost disposes the current service and builds a replacement for a new
 * host. Each outgoing request passing through the request filter gets its JSON content length
 * filled in, the configured cookies and headers added, and a log entry. Both the request log and
 * the response log are skipped when the request carries the local_log header with the value
 * "disable". Subclasses attach certificates through SetCertificate, which runs every time the
 * client factory creates a handler.
 */
using Sytazo.Net.Http;
using Sytazo.Net.HttpServices;
using Sytazo.Net.HttpServices.Utils;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Mime;
using System.Text;
using System.Text.Json;

namespace TorleBex
{
    /// <summary>
    /// 使用框架自身提供的Http服务相关流程调通Http服务请求
    /// </summary>
    public abstract class HttpServiceBase : IDisposable
    {
        /// <summary>
        /// A request carrying this header with the value below skips both request and response
        /// logging, as checked by IsLocalLogDisabled.
        /// </summary>
        public const string LocalLogHeader = "local_log";
        public const string LocalLogHeaderValue = "disable";

        protected HttpServiceBase(HttpServiceConfiguration configuration)
        {
            // Configuration is assigned first because the filters handed to the builder read it.
            this.Configuration = configuration;
            // A null configured Host is accepted here; the builder is then given no host.
            WebService = this.HttpServiceCreator(Configuration.Host);
        }

        protected HttpServiceConfiguration Configuration { get; }
        /// <summary>
        /// With no logger configured, every logging call below becomes a no-op through the
        /// null-conditional operator.
        /// </summary>
        protected IVelsatecAiLogger? Log => this.Configuration.Logger;

        public HttpService WebService { get; private set; }
        public Uri? HostUri => WebService.Host;

        public void UpdateHost(Uri host)
        {
            // Unlike the constructor, this method rejects a null host.
            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            try
            {
                // A failure while disposing is only logged, so the replacement below is still
                // built.
                this.WebService.Dispose();
            }
            catch (Exception e)
            {
                Log?.Error(new[] { "HttpService" }, "更新Host地址时，释放HttpService出现异常", e);
            }

            // The old instance is never reused, even when its disposal threw.
            this.WebService = this.HttpServiceCreator(host);
        }

        /// <summary>
        /// 发送请求并返回响应
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="request"></param>
        /// <param name="httpCompletionOption"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public ValueTask<TResponse> SendAsync<TResponse>(
            HttpJsonRequest<TResponse> request,
            HttpCompletionOption httpCompletionOption = HttpCompletionOption.ResponseContentRead,
            CancellationToken? token = default) where TResponse : HttpJsonResponse
            => this.WebService.SendAsync(request, httpCompletionOption, token ?? CancellationToken.None);

        private HttpService HttpServiceCreator(Uri? host)
        {
            var builder = new HttpServiceConfigurationBuilder();
            // The client factory and both filters are registered before the optional host is set.
            builder.UseHttpClient(this.HttpClientCreator)
                .AddHttpRequestMessageFilter(this.BuildRequestFilterWithToken)
                .AddHttpResponseMessageFilter(this.BuildResponseFilterHandler);

            if (host != null)
            {
                builder.UseHost(host.AbsoluteUri);
            }

            return builder.BuildHttpService();
        }

        private HttpClient HttpClientCreator()
        {
            // Each client gets its own handler, which goes through SetCertificate before the
            // client wraps it.
            var handler = new HttpClientHandler();
            this.SetCertificate(handler);
            return new HttpClient(handler);
        }

        /// <summary>
        /// 构建请求过滤器处理，处理如下内容：
        /// 1. 补全JSON请求内容的长度
        /// 2. 添加Cookie信息和请求头
        /// 3. 记录请求信息
        /// </summary>
        /// <param name="request"></param>
        protected virtual void BuildRequestFilterWithToken(HttpRequestMessage request)
        {
            // Only JsonContent with an unknown length is measured, by serializing its value with
            // default options and counting UTF-8 bytes; for example, new { a = 1 } becomes
            // {"a":1}, giving 7.
            if (request.Content is JsonContent { Headers: { ContentLength: null } headers } jsonContent)
            {
                headers.ContentLength = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(jsonContent.Value)).Length;
            }

            foreach (var (name, value) in this.Configuration.Cookies)
            {
                // Each configured cookie is passed to AppendCookies for every request that reaches
                // this filter.
                request.AppendCookies(new Cookie(name, value));
            }

            foreach (var (name, value) in this.Configuration.Headers)
            {
                // Headers.Add validates the name, so a content header such as Content-Type in the
                // configuration throws here.
                request.Headers.Add(name, value);
            }
            // Logging comes last, so the logged header names include the configured ones.
            RecordRequestInfo(request);
        }

        /// <summary>
        /// Returns true only when the header exists and one of its values is exactly "disable"; any
        /// exception while reading headers means logging stays on.
        /// </summary>
        private bool IsLocalLogDisabled(HttpRequestMessage? request)
        {
            try
            {
                var headers = request?.Headers;
                if (headers == null || !headers.Contains(LocalLogHeader))
                {
                    return false;
                }
                return headers.GetValues(LocalLogHeader).Contains(LocalLogHeaderValue);
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected void RecordRequestInfo(HttpRequestMessage request)
        {
            if (IsLocalLogDisabled(request))
            {
                return;
            }

            // Non-JSON content is logged as the content object itself, while JSON content is
            // logged as its underlying value.
            object? requestBody = request.Content;
            if (requestBody is JsonContent jsonContent)
            {
                requestBody = jsonContent.Value;
            }

            // Only header names are logged, never header values.
            Log?.Info(new[] { "HttpService", "Request" }, $"[HTTP Request] {request.RequestUri}, Body：{JsonSerializer.Serialize(new { Headers = request.Headers.Select(header => header.Key), Body = requestBody })}");
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await; the body read and its
        /// logging finish later, and errors there are caught below.
        /// </summary>
        private async void BuildResponseFilterHandler(HttpResponseMessageWrapper responseWrapper)
        {
            try
            {
                if (IsLocalLogDisabled(responseWrapper.HttpResponseMessage?.RequestMessage))
                {
                    return;
                }

                if (responseWrapper.Exception is { } error)
                {
                    Log?.Error(new[] { "HttpService", "Response" }, $"向服务器发送请求失败 {error}");
                }
                else
                {
                    // MediaType excludes parameters, so "application/json; charset=utf-8" matches,
                    // but "application/problem+json" does not.
                    if (responseWrapper.HttpResponseMessage?.Content?.Headers?.ContentType?.MediaType == MediaTypeNames.Application.Json)
                    {
                        var content = await responseWrapper.HttpResponseMessage.Content.ReadAsStringAsync();
                        // The body string is serialized again, so it appears quoted and escaped in
                        // the log.
                        Log?.Info(new[] { "HttpService", "Response" }, $"[HTTP Response] 接收到{responseWrapper.HttpResponseMessage.RequestMessage?.RequestUri}响应, Body：{JsonSerializer.Serialize(content)}");
                    }
                    else
                    {
                        Log?.Info(new[] { "HttpService", "Response" }, $"[HTTP Response] 接收到{responseWrapper.HttpResponseMessage?.RequestMessage?.RequestUri}响应, {responseWrapper.HttpResponseMessage?.StatusCode}");
                    }
                }
            }
            catch (Exception e)
            {
                Log?.Error(new[] { "HttpService", "Response" }, $"处理响应时出现异常 {e}");
            }
        }

        protected virtual void SetCertificate(HttpClientHandler handler)
        {
            // 默认不做配置
        }

        public void Dispose()
        {
            // Only the current service is disposed; any instance replaced earlier was already
            // disposed in UpdateHost.
            this.WebService.Dispose();
        }
    }
}
