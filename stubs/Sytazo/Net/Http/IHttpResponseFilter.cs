// Stand-in for Sytazo.Net.Http: sees every response it matches.
namespace Sytazo.Net.Http
{
    public interface IHttpResponseFilter
    {
        bool Match(HttpResponse response);

        void Handle(HttpRequest request, HttpResponse response);
    }
}
