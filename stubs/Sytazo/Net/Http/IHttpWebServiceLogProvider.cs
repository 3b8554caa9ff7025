// Stand-in for Sytazo.Net.Http: extra text a request or response adds to its log line.
namespace Sytazo.Net.Http
{
    public interface IHttpWebServiceLogProvider
    {
        string GetExtensionLogInfo();
    }
}
