/*
 * Base for response filters that act only on cloud responses: Match selects CloudResponseBase
 * instances, and Handle passes them to HandleCloudResponse. Any exception from the subclass is
 * logged and swallowed, so a faulty filter never breaks the request that triggered it.
 */
using Sytazo.IO;
using Sytazo.Net.Http;
using System;

namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// 用于过滤和处理云端响应的过滤器
    /// </summary>
    public abstract class CloudResponseFilter : IHttpResponseFilter
    {
        protected abstract void HandleCloudResponse(CloudResponseBase cloudResponse);

        public bool Match(HttpResponse response)
        {
            return response is CloudResponseBase;
        }

        public void Handle(HttpRequest request, HttpResponse response)
        {
            if (response is CloudResponseBase cloudResponse)
            {
                try
                {
                    HandleCloudResponse(cloudResponse);
                }
                catch (Exception ex)
                {
                    Log.Error("Error In CloudResponseFilter", ex);
                }
            }
        }
    }
}
