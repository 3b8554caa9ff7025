// Stand-in for Sytazo.Net.Http: a request whose body is sent as JSON and whose answer is read as TResponse.
using System.Net.Http;

namespace Sytazo.Net.Http
{
    public class HttpJsonRequest<TResponse> where TResponse : HttpJsonResponse
    {
        public HttpJsonRequest(HttpMethod method, string url, object? body = null)
        {
            Method = method;
            Url = url;
            Body = body;
        }

        public HttpMethod Method { get; }

        /// <summary>
        /// Relative to the service's host, or absolute.
        /// </summary>
        public string Url { get; }

        public object? Body { get; }
    }
}
