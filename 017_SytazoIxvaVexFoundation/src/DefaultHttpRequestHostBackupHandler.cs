/*
 * Host backup handler that never supplies a backup: both methods return a completed false, so
 * requests stay on their original host when this default handler is in use.
 */
using Sytazo.Net;
using Sytazo.Net.Http.HostBackup;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    public class DefaultHttpRequestHostBackupHandler : IHttpRequestHostBackupHandler
    {
        public Task<bool> TryGetNextBackupContext(HttpWebResponseWrapper response, HttpRequestHostBackupContext context)
        {
            return Task.FromResult(false);
        }

        public Task<bool> TryGetBackupContext(HttpRequestHostBackupContext context)
        {
            return Task.FromResult(false);
        }
    }
}
