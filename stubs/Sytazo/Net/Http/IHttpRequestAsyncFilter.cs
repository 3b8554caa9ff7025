// Stand-in for Sytazo.Net.Http: changes a request before it is sent, asynchronously.
using System.Threading.Tasks;

namespace Sytazo.Net.Http
{
    public interface IHttpRequestAsyncFilter
    {
        Task HandleAsync(HttpRequest request);
    }
}
