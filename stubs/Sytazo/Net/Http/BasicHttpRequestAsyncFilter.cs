// Stand-in for Sytazo.Net.Http: an asynchronous request filter made of a delegate.
using System;
using System.Threading.Tasks;

namespace Sytazo.Net.Http
{
    public class BasicHttpRequestAsyncFilter : IHttpRequestAsyncFilter
    {
        private readonly Func<HttpRequest, Task> _func;

        public BasicHttpRequestAsyncFilter(Func<HttpRequest, Task> func) => _func = func;

        public Task HandleAsync(HttpRequest request) => _func(request);
    }
}
