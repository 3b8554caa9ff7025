/*
 * Global registry of cloud response filters. AddWebResponseFilter appends to the shared list, and
 * each SiaWebService copies the list's contents when it is constructed.
 */
using Sytazo.Net.Http;
using System.Collections.Generic;

namespace Sytazo.IxvaVex.Foundation
{
    public static class WebFiltersFactory
    {
        public static void AddWebResponseFilter(CloudResponseFilter responseFilter)
        {
            WebResponseFilters.Add(responseFilter);
        }

        /// <summary>
        /// 自定义的响应过滤器
        /// </summary>
        internal static IList<IHttpResponseFilter> WebResponseFilters { get; } = new List<IHttpResponseFilter>();
    }
}
