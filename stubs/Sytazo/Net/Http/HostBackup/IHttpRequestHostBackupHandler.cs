// Stand-in for Sytazo.Net.Http.HostBackup: picks another host before a request, or after it failed.
using System.Threading.Tasks;

namespace Sytazo.Net.Http.HostBackup
{
    public interface IHttpRequestHostBackupHandler
    {
        Task<bool> TryGetNextBackupContext(HttpWebResponseWrapper response, HttpRequestHostBackupContext context);

        Task<bool> TryGetBackupContext(HttpRequestHostBackupContext context);
    }
}
