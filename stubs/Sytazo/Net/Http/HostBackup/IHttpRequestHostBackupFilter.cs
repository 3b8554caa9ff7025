// Stand-in for Sytazo.Net.Http.HostBackup: hands each request a backup handler, or none.
namespace Sytazo.Net.Http.HostBackup
{
    public interface IHttpRequestHostBackupFilter
    {
        IHttpRequestHostBackupHandler? BuildHandler(HttpRequestHostBackupContext context);
    }
}
