// Stand-in for Sytazo.Net.WebServices: whether calls are timed for API monitoring (not done here).
namespace Sytazo.Net.WebServices
{
    public class ApiMonitorSettings
    {
        public bool Enable { get; set; }
    }
}
