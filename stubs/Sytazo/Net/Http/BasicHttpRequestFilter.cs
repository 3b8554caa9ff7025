// Stand-in for Sytazo.Net.Http: a request filter made of a delegate.
using System;

namespace Sytazo.Net.Http
{
    public class BasicHttpRequestFilter : IHttpRequestFilter
    {
        private readonly Action<HttpRequest> _action;

        public BasicHttpRequestFilter(Action<HttpRequest> action) => _action = action;

        public void Handle(HttpRequest request) => _action(request);
    }
}
