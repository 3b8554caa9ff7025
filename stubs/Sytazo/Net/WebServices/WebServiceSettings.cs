// Stand-in for Sytazo.Net.WebServices: options a web service is built with.
using Sytazo.Net.Http.HostBackup;

namespace Sytazo.Net.WebServices
{
    public class WebServiceSettings
    {
        public IHttpRequestHostBackupFilter? HostBackupFilter { get; set; }

        public ApiMonitorSettings ApiMonitorSetting { get; set; } = new();
    }
}
