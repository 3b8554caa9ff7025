// Stand-in for Sytazo.Net.Http.HostBackup: builds service settings that carry a backup filter.
using Sytazo.Net.WebServices;

namespace Sytazo.Net.Http.HostBackup
{
    public interface IHttpRequestHostBackupFactory
    {
        WebServiceSettings BuildSettingsWithHostBackup();

        IHttpRequestHostBackupFilter GetBackupFilter();
    }
}
