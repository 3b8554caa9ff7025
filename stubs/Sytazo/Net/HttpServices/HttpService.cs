// Stand-in for Sytazo.Net.HttpServices: sends JSON requests to a host, running the request and response filters.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.Http;

namespace Sytazo.Net.HttpServices
{
    public class HttpService : IDisposable
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
        private readonly HttpClient _httpClient;
        private readonly IReadOnlyList<Action<HttpRequestMessage>> _requestFilters;
        private readonly IReadOnlyList<Action<HttpResponseMessageWrapper>> _responseFilters;

        internal HttpService(HttpClient httpClient, Uri? host, IReadOnlyList<Action<HttpRequestMessage>> requestFilters,
            IReadOnlyList<Action<HttpResponseMessageWrapper>> responseFilters)
        {
            _httpClient = httpClient;
            Host = host;
            _requestFilters = requestFilters;
            _responseFilters = responseFilters;
        }

        public Uri? Host { get; }

        /// <summary>
        /// A failed send or an unreadable body does not throw: it is given as the response's Error.
        /// </summary>
        public async ValueTask<T> SendAsync<T>(HttpJsonRequest<T> request, HttpCompletionOption completionOption, CancellationToken token)
            where T : HttpJsonResponse
        {
            var message = new HttpRequestMessage(request.Method, Host is null ? new Uri(request.Url) : new Uri(Host, request.Url))
            {
                Content = request.Body is null ? null : JsonContent.Create(request.Body, request.Body.GetType()),
            };
            foreach (var filter in _requestFilters)
            {
                filter(message);
            }

            HttpResponseMessage? response = null;
            Exception? error = null;
            try
            {
                response = await _httpClient.SendAsync(message, completionOption, token).ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException && !token.IsCancellationRequested)
            {
                error = e;
            }

            foreach (var filter in _responseFilters)
            {
                filter(new HttpResponseMessageWrapper(response, error));
            }

            T? result = null;
            if (response != null)
            {
                try
                {
                    var body = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);
                    result = string.IsNullOrWhiteSpace(body) ? null : JsonSerializer.Deserialize<T>(body, JsonOptions);
                }
                catch (JsonException e)
                {
                    error = e;
                }
            }

            result ??= Activator.CreateInstance<T>();
            result.StatusCode = response?.StatusCode ?? 0;
            result.Error = error;
            return result;
        }

        public void Dispose() => _httpClient.Dispose();
    }
}
