// Stand-in for Sytazo.Net.Http: the HTTP verbs a request can be sent with.
namespace Sytazo.Net.Http
{
    public enum RequestMethods
    {
        Get,
        Post,
    }
}
