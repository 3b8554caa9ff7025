// Stand-in for Sytazo.Net.HttpServices: collects the client, host and filters of an HttpService.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Sytazo.Net.HttpServices
{
    public class HttpServiceConfigurationBuilder
    {
        private readonly List<Action<HttpRequestMessage>> _requestFilters = new();
        private readonly List<Action<HttpResponseMessageWrapper>> _responseFilters = new();
        private Func<HttpClient>? _httpClientCreator;
        private Uri? _host;

        public HttpServiceConfigurationBuilder UseHttpClient(Func<HttpClient> httpClientCreator)
        {
            _httpClientCreator = httpClientCreator;
            return this;
        }

        public HttpServiceConfigurationBuilder UseHost(string host)
        {
            _host = new Uri(host);
            return this;
        }

        public HttpServiceConfigurationBuilder AddHttpRequestMessageFilter(Action<HttpRequestMessage> filter)
        {
            _requestFilters.Add(filter);
            return this;
        }

        public HttpServiceConfigurationBuilder AddHttpResponseMessageFilter(Action<HttpResponseMessageWrapper> filter)
        {
            _responseFilters.Add(filter);
            return this;
        }

        public HttpService BuildHttpService()
            => new(_httpClientCreator?.Invoke() ?? new HttpClient(), _host, _requestFilters.ToArray(), _responseFilters.ToArray());
    }
}
