/*
 * Client for a local update service reached over loopback. The constructor takes the port from the
 * registry, or DefaultPort when none is found. Each public method validates its input, builds the
 * matching request object and sends it with the inherited GetAsync or PostAsync helper. Each
 * request class declares its path and HTTP method in its Request attribute. Validation failures
 * throw ArgumentNullException before anything is sent, for null and empty strings alike.
 */
using System;
using System.Threading.Tasks;
using Sytazo.Net.WebServices;
using Sytazo.NorvavanUpdate3SDK.Requests;
using Sytazo.NorvavanUpdate3SDK.Responses;
using Sytazo.NorvavanUpdate3SDK.Utils;

namespace Sytazo.NorvavanUpdate3SDK
{
    public class UpdateService : WebService
    {
        /// <summary>
        /// Used whenever PortHelper returns an empty string, which happens when the registry value
        /// is missing or unreadable.
        /// </summary>
        public const string DefaultPort = "39173";

        public UpdateService()
        {
            // Host is fixed at construction, so each instance keeps the port it read at that
            // moment.
            InitHost();
        }

        private void InitHost()
        {
            var port = PortHelper.GetEu3Port();
            if (string.IsNullOrEmpty(port))
            {
                port = DefaultPort;
            }

            this.Host = "127.0.0.1:" + port;
        }

        /// <summary>
        /// The checks repeat those in NorvavanUpdate3 because this service is public and can be called
        /// directly.
        /// </summary>
        public async Task<UpdateResponse> GetUpdateInfoAsync(string appName, string versionCode, string appKey)
        {
            // Checked in the order appKey, appName, versionCode; the exception names the first one
            // that is null or empty.
            if (string.IsNullOrEmpty(appKey))
            {
                throw new ArgumentNullException("appKey");
            }

            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentNullException("appName");
            }

            if (string.IsNullOrEmpty(versionCode))
            {
                throw new ArgumentNullException("versionCode");
            }

            // Only the identity fields are set, so ResourceTag goes out null and UpdateType at its
            // default of 1.
            var updateRequest = new UpdateRequest()
            {
                AppKey = appKey,
                AppName = appName,
                VersionCode = versionCode
            };

            return await this.GetAsync<UpdateResponse>(updateRequest);
        }

        public async Task<DownloadResponse> GetDownloadResultAsync(string appName, string versionCode, string appKey, bool excludeFreeze = false)
        {
            if (string.IsNullOrEmpty(appKey))
            {
                throw new ArgumentNullException("appKey");
            }

            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentNullException("appName");
            }

            if (string.IsNullOrEmpty(versionCode))
            {
                throw new ArgumentNullException("versionCode");
            }

            // UpdateType is not set here and goes out as 1.
            var downloadRequest = new DownloadRequest()
            {
                AppKey = appKey,
                VersionCode = versionCode,
                AppName = appName,
                ExcludeFreeze = excludeFreeze
            };

            return await this.PostAsync<DownloadResponse>(downloadRequest);
        }

        /// <summary>
        /// Validation runs first, so an incomplete request throws before any network call.
        /// </summary>
        public async Task<InstallResponse> GetInstallResultAsync(InstallRequest installRequest)
        {
            this.CheckInstallRequest(installRequest);

            return await this.PostAsync<InstallResponse>(installRequest);
        }

        public async Task<ProxyInstallResponse> GetProxyInstallResultAsync(ProxyInstallRequest proxyInstallRequest)
        {
            var requestData = proxyInstallRequest.GetRequestData();
            var requestString = System.Text.Encoding.UTF8.GetString(requestData);
            // Sent without validation; the caller owns every field of this request.
            return await PostAsync<ProxyInstallResponse>(proxyInstallRequest);
        }

        /// <summary>
        /// Applies the same argument checks as GetUpdateInfoAsync, then sends a GET carrying only
        /// the identity fields.
        /// </summary>
        public async Task<ProgressResponse> GetProcessResultAsync(string appName, string versionCode, string appKey)
        {
            if (string.IsNullOrEmpty(appKey))
            {
                throw new ArgumentNullException("appKey");
            }

            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentNullException("appName");
            }

            if (string.IsNullOrEmpty(versionCode))
            {
                throw new ArgumentNullException("versionCode");
            }

            var progressRequest = new ProgressRequest()
            {
                AppName = appName,
                AppKey = appKey,
                VersionCode = versionCode
            };

            return await this.GetAsync<ProgressResponse>(progressRequest);
        }

        /// <summary>
        /// Requires a non-null request whose AppName, AppKey, VersionCode and InstallPath are all
        /// non-empty, checked in that order; ResourceTag and InstallParam may be empty. Each
        /// exception's parameter name is the property name.
        /// </summary>
        private void CheckInstallRequest(InstallRequest installRequest)
        {
            if (installRequest == null)
            {
                throw new ArgumentNullException("installRequest");
            }

            if (string.IsNullOrEmpty(installRequest.AppName))
            {
                throw new ArgumentNullException("AppName");
            }

            if (string.IsNullOrEmpty(installRequest.AppKey))
            {
                throw new ArgumentNullException("AppKey");
            }

            if (string.IsNullOrEmpty(installRequest.VersionCode))
            {
                throw new ArgumentNullException("VersionCode");
            }

            if (string.IsNullOrEmpty(installRequest.InstallPath))
            {
                throw new ArgumentNullException("InstallPath");
            }
        }
    }
}
