/*
 * Web service that asks the education host whether PC modules are enabled. The constructor
 * registers a request filter that adds the client version, the given token and the app name as
 * cookies, and the app name and token as headers. CheckPcModuleEnableAsync sends the module names
 * in a CheckPcModuleRequest.
 */
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api.SIA;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    /// <summary>
    /// 用户使用模块合集
    /// </summary>
    public class ModuleUsageService : WebService
    {
        /// <summary>
        /// 初始化接口类
        /// </summary>
        public ModuleUsageService(string token)
        {
            Host = CustomText.EduHost;
            // The token is captured when the service is created, so using a different token needs
            // a new instance.
            AddRequestFilter(new BasicHttpRequestFilter(request =>
            {
                request.CookieCollection.Add(new System.Net.Cookie("client_version", AppInfo.Version)); // 客户端版端号
                request.CookieCollection.Add(new System.Net.Cookie("x-auth-token", token));
                request.CookieCollection.Add(new System.Net.Cookie("x-auth-app", "IxvaVex"));
                request.HeaderCollection.Add("x-auth-app", "IxvaVex");
                request.HeaderCollection.Add("token", token);
            }));
        }

        /// <summary>
        /// 检测 PC 端模块是否启用
        /// </summary>
        /// <param name="modules"></param>
        /// <returns>模块启用检测结果</returns>
        public async Task<CheckPcModuleResponse> CheckPcModuleEnableAsync(params string[] modules)
            => await GetAsync<CheckPcModuleResponse>(new CheckPcModuleRequest(modules));
    }
}
