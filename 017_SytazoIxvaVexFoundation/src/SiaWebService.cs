/*
 * Web service used to call the cloud, built with host backup settings from
 * HttpRequestHostBackupFactory. Each instance logs every response with method, URL, status,
 * business code and message, trace id and error. After that logging filter it adds the global
 * filters registered in WebFiltersFactory at construction time, so filters registered later do not
 * reach existing instances. A service built without a token also gets a request filter that adds
 * the app and timestamp headers and cookies and logs the outgoing request. The ISiaWebService
 * members forward to the base WebService methods.
 */
using Sytazo.IO;
using Sytazo.Net;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices;
using Sytazo.Net.WebServices.Account;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Utils;
using Sytazo.Threading;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation
{
    public class SiaWebService : WebService, ISiaWebService
    {
        private readonly bool _isNeedToken;

        public SiaWebService(bool isNeedToken = true) : base(HttpRequestHostBackupFactory.BuildSettingsWithHostBackup())
        {
            _isNeedToken = isNeedToken;
            // The request filter that stamps common headers and logs requests is added only on the
            // no-token path; this constructor adds no request filter when a token is needed.
            if (!isNeedToken)
            {
                // 构建请求过滤器
                AddRequestAsyncFilter(BuildRequestFilterWithoutToken());
            }
            AddResponseFilters();
        }

        private void AddResponseFilters()
        {
            // 日志过滤器
            AddResponseFilter(new BasicHttpResponseFilter((request, response) =>
            {
                // The business part names the code and message for both cloud and account
                // responses; any other response type logs the placeholder text.
                string businessResponse = "(No Business Response)";
                if (response is CloudResponseBase cloudResponseBase)
                {
                    businessResponse = $"{cloudResponseBase.Code} {cloudResponseBase.Message}";
                }
                else if (response is AccountHttpResponse accountResponse)
                {
                    businessResponse = $"{accountResponse.Code} {accountResponse.Message}";
                }

                var traceId = request.HeaderCollection.Get("X-APM-TraceId");

                string responseLog = $"{request.Method} {request.GetRequestUrl()} {(int)response.StatusCode} ; {businessResponse} ; TraceId:{traceId} ; {response.Error?.GetType().Name} {response.Error?.Message}";
                if (response is IHttpWebServiceLogProvider logProvider)
                {// 获取云端响应日志的扩充信息
                    // Response types that implement IHttpWebServiceLogProvider add their own extra
                    // details to the end of the log line.
                    responseLog += " " + logProvider.GetExtensionLogInfo();
                }

                Log.Info($@"[HTTP Response] {responseLog}");
            }));

            // Custom filters run after the logging filter, and they are copied from the shared
            // list here rather than read on each response.
            foreach (var httpResponseFilter in WebFiltersFactory.WebResponseFilters)
            {
                AddResponseFilter(httpResponseFilter);
            }
        }

        /// <summary>
        /// 构建请求过滤器
        /// </summary>
        /// <returns></returns>
        private IHttpRequestAsyncFilter BuildRequestFilterWithoutToken()
        {
            // Headers are added before the log line is written, and the filter finishes
            // synchronously with an already completed task.
            return new BasicHttpRequestAsyncFilter(request =>
            {
                AddCommonRequestHeader(request);

                var traceId = request.HeaderCollection.Get("X-APM-TraceId");

                if (request is IHttpWebServiceLogProvider logProvider)
                {
                    Log.Info($@"[HTTP Request] {request.Method} {request.GetRequestUrl()} ; {logProvider.GetExtensionLogInfo()} ; TraceId: {traceId}");
                }
                else
                {
                    Log.Info($@"[HTTP Request] {request.Method} {request.GetRequestUrl()} ; TraceId: {traceId}");
                }

                return CompletedTask.Value;
            });
        }


        /// <summary>
        /// 增加公共的 Header
        /// </summary>
        /// <param name="request"></param>
        private long AddCommonRequestHeader(HttpRequest request)
        {
            // The same app name goes into both a header and a cookie, and the timestamp header
            // uses invariant culture so the digits do not depend on the local format. The returned
            // value is ignored by the request filter.
            long timeSpan = DateTime.UtcNow.GetTimeSpan();
            request.HeaderCollection.Add("x-auth-app", SIA.AppInfo.ProductName);
            request.CookieCollection.Add(new System.Net.Cookie("x-auth-app", SIA.AppInfo.ProductName));
            request.CookieCollection.Add(new System.Net.Cookie("client_version", SIA.AppInfo.Version));
            request.HeaderCollection.Add("x-auth-timestamp", timeSpan.ToString(CultureInfo.InvariantCulture));
            return timeSpan;
        }

        #region ISiaWebService

        string ISiaWebService.Host { get => Host; set => Host = value; }

        Task<TResponse> ISiaWebService.GetAsync<TResponse>(HttpRequest request)
        {
            return GetAsync<TResponse>(request);
        }

        Task<TResponse> ISiaWebService.PostAsync<TResponse>(HttpRequest request)
        {
            return PostAsync<TResponse>(request);
        }

        Task<TResponse> ISiaWebService.UploadFileAsync<TResponse>(string filePath, HttpRequest request, string fileKey)
        {
            return UploadFileAsync<TResponse>(filePath, request, fileKey);
        }

        Task<TResponse> ISiaWebService.UploadFileAsync<TResponse>(string filePath, HttpRequest request, IProgress<UploadProgress> uploadProgress, string fileKey)
        {
            return UploadFileAsync<TResponse>(filePath, request, uploadProgress, fileKey);
        }

        Task<TResponse> ISiaWebService.UploadFileAsync<TResponse>(string filePath, UploadFileRequest uploadFileRequest, IProgress<UploadProgress> uploadProgress, CancellationToken cancellationToken, string fileKey)
        {
            return UploadFileAsync<TResponse>(filePath, uploadFileRequest, uploadProgress, cancellationToken, fileKey);
        }

        Task<long> ISiaWebService.GetResponseContentLength(HttpRequest request)
        {
            return GetResponseContentLength(request);
        }

        #endregion
    }
}
