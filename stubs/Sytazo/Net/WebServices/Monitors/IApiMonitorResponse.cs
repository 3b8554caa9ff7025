// Stand-in for Sytazo.Net.WebServices.Monitors: marks responses that API monitoring may time.
namespace Sytazo.Net.WebServices.Monitors
{
    public interface IApiMonitorResponse
    {
    }
}
