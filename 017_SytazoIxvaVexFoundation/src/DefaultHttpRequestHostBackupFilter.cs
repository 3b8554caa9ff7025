/*
 * Host backup filter that ignores its context and always builds a
 * DefaultHttpRequestHostBackupHandler.
 */
using Sytazo.Net.Http.HostBackup;

namespace Sytazo.IxvaVex.Foundation
{
    internal class DefaultHttpRequestHostBackupFilter : IHttpRequestHostBackupFilter
    {
        public IHttpRequestHostBackupHandler? BuildHandler(HttpRequestHostBackupContext context)
        {
            return new DefaultHttpRequestHostBackupHandler();
        }
    }
}
