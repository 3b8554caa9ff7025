/*
 * Wraps UpdateService behind one app identity. The constructor validates and stores the app name,
 * version code and key, and each method forwards them to a single UpdateService created alongside.
 * RequestInstallAsync copies the caller's options from InstallInfo onto an InstallRequest, while
 * ProxyInstall passes the caller's request through unchanged.
 */
using Sytazo.NorvavanUpdate3SDK.Context;
using Sytazo.NorvavanUpdate3SDK.Requests;
using Sytazo.NorvavanUpdate3SDK.Responses;
using System.Threading.Tasks;

namespace Sytazo.NorvavanUpdate3SDK
{
    public class NorvavanUpdate3
    {
        private string AppName { get; }
        private string VersionCode { get; }
        private string AppKey { get; }
        private UpdateService UpdateService { get; set; }

        /// <summary>
        /// Null and empty strings both raise ArgumentNullException. Checks run in the order appKey,
        /// appName, versionCode, so only the first bad argument is reported.
        /// </summary>
        public NorvavanUpdate3(string appName, string versionCode, string appKey)
        {
            if (string.IsNullOrEmpty(appKey))
            {
                throw new System.ArgumentNullException("appKey");
            }

            if (string.IsNullOrEmpty(appName))
            {
                throw new System.ArgumentNullException("appName");
            }

            if (string.IsNullOrEmpty(versionCode))
            {
                throw new System.ArgumentNullException("versionCode");
            }

            this.AppName = appName;
            this.VersionCode = versionCode;
            this.AppKey = appKey;

            // Creating the service resolves the local port once, so a port changed later is not
            // picked up by this instance.
            this.UpdateService = new UpdateService();
        }

        public async Task<UpdateResponse> GetUpdateInfoAsync()
        {
            return await this.UpdateService.GetUpdateInfoAsync(this.AppName, this.VersionCode, this.AppKey);
        }

        public async Task<DownloadResponse> DownloadLatestVersionAsync(bool excludeFreeze = false)
        {
            return await this.UpdateService.GetDownloadResultAsync(this.AppName, this.VersionCode, this.AppKey, excludeFreeze);
        }

        public async Task<InstallResponse> RequestInstallAsync(InstallInfo installInfo)
        {
            // The identity fields always come from this instance, never from installInfo, and
            // UpdateType is cast to its int value for the wire.
            var installRequest = new InstallRequest()
            {
                VersionCode = this.VersionCode,
                AppName = this.AppName,
                AppKey = this.AppKey,
                ExcludeFreeze = installInfo.ExcludeFreeze,
                SilentInstall = installInfo.SilentInstall,
                InstallParam = installInfo.InstallParam,
                InstallPath = installInfo.InstallPath,
                ResourceTag = installInfo.ResourceTag,
                UpdateType = (int)installInfo.UpdateType
            };

            return await this.UpdateService.GetInstallResultAsync(installRequest);
        }

        /// <summary>
        /// No stored identity is applied here; the caller must fill AppName, AppKey and VersionCode
        /// on the request itself.
        /// </summary>
        public async Task<ProxyInstallResponse> ProxyInstall(ProxyInstallRequest proxyInstallRequest)
        {
            return await this.UpdateService.GetProxyInstallResultAsync(proxyInstallRequest);
        }

        public async Task<ProgressResponse> GetProcessResultAsync()
        {
            return await this.UpdateService.GetProcessResultAsync(this.AppName, this.VersionCode, this.AppKey);
        }
    }
}
