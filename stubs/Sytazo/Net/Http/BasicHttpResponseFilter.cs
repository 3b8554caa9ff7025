// Stand-in for Sytazo.Net.Http: a response filter made of a delegate; it matches every response.
using System;

namespace Sytazo.Net.Http
{
    public class BasicHttpResponseFilter : IHttpResponseFilter
    {
        private readonly Action<HttpRequest, HttpResponse> _action;

        public BasicHttpResponseFilter(Action<HttpRequest, HttpResponse> action) => _action = action;

        public bool Match(HttpResponse response) => true;

        public void Handle(HttpRequest request, HttpResponse response) => _action(request, response);
    }
}
