// Stand-in for Sytazo.Net.Http: changes a request before it is sent.
namespace Sytazo.Net.Http
{
    public interface IHttpRequestFilter
    {
        void Handle(HttpRequest request);
    }
}
