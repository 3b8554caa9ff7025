// Stand-in for Sytazo.Net.Http.HostBackup: the host a request goes to, which a backup handler may change.
namespace Sytazo.Net.Http.HostBackup
{
    public class HttpRequestHostBackupContext
    {
        public HttpRequestHostBackupContext(string host)
        {
            Host = host;
        }

        public string Host { get; set; }
    }
}
