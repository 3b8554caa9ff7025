// Stand-in for Sytazo.Net.HttpServices.Utils: adds a cookie to a request's Cookie header.
using System.Net;
using System.Net.Http;

namespace Sytazo.Net.HttpServices.Utils
{
    public static class HttpRequestMessageExtensions
    {
        public static void AppendCookies(this HttpRequestMessage request, Cookie cookie)
        {
            var cookies = request.Headers.TryGetValues("Cookie", out var values) ? string.Join("; ", values) : null;
            request.Headers.Remove("Cookie");
            request.Headers.TryAddWithoutValidation("Cookie", cookies is null ? cookie.ToString() : $"{cookies}; {cookie}");
        }
    }
}
