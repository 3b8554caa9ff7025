/*
 * Asynchronous download contract: given a URL and a full file name, it returns an HttpResponse.
 */
using System.Threading.Tasks;
using Sytazo.Net.Http;

namespace Sytazo.Norvavan.PhotoShows.Api
{
    /// <summary>
    /// 提供下载解决方案
    /// </summary>
    public interface INetworkPenetrationDownloadHandler
    {
        Task<HttpResponse> DownloadAsync(string url, string fullName);
    }
}
