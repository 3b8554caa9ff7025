/*
 * Base class for JSON responses from the cloud service. ParseHtml fills this object from the
 * response text with Json.NET's PopulateObject, and turns a parse failure into a logged
 * InvalidCastException. Code merges the body's code with its statusCode field, ResponseCode casts
 * the result to CloudResponseCode, and IsSuccessBusiness requires Success with no Error. Two
 * helpers format the code, HTTP status, message and raw text for logs.
 */
using Sytazo.IO;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.Monitors;
using Sytazo.DotNet.DataCollection.Utils;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    /// <summary>
    /// 远程返回结果基类
    /// </summary>
    [DataContract]
    public class CloudResponseByPopulateBase : JsonResponse, IApiMonitorResponse
    {
        /// <summary>
        /// 初始化 <see cref="CloudResponseByPopulateBase"/> 类的新实例。
        /// </summary>
        public CloudResponseByPopulateBase() { }

        /// <summary>
        /// 用于异常返回结果的构建。
        /// </summary>
        public CloudResponseByPopulateBase(HttpStatusCode statusCode, Exception error) : base(statusCode, error) { }

        /// <summary>
        /// 消息提示
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// 错误编码
        /// </summary>
        private int _code;

        /// <summary>
        /// 错误编码
        /// </summary>
        [DataMember(Name = "code")]
        public virtual int Code
        {
            // A non-positive code is replaced by a statusCode above 200, and a zero code by any
            // statusCode other than null, 0 or 200. Examples: code 0 with statusCode 404 gives
            // 404; code -1 with 500 gives 500; code 0 with 200 gives 0; code -1 with 100 stays -1.
            get
            {
                // When statusCode is missing, both tests are false and the stored code is
                // returned.
                if (_code <= 0 && BackendStatusCode > 200) return BackendStatusCode.Value;
                if (_code == 0 && BackendStatusCode != null && BackendStatusCode != 0 && BackendStatusCode != 200)
                    return BackendStatusCode.Value;
                return _code;
            }
            set => _code = value;
        }

        /// <summary>
        /// 后段返回状态码
        /// 当出现【请求成功】的状态码，和【接口存在问题】的状态码。
        /// 例如：嗨奇绘本展示时间已到的状态码返回[processing]，所以加上该字段。当code=processing且statusCode=200，认为请求成功的情况
        /// </summary>
        [DataMember(Name = "statusCode")]
        public int? BackendStatusCode { get; set; }

        /// <summary>
        /// 响应状态码
        /// </summary>
        public virtual CloudResponseCode ResponseCode => (CloudResponseCode)Code;

        /// <summary>
        /// 获取当前请求是否成功。
        /// </summary>
        public override bool IsSuccessBusiness => ResponseCode == CloudResponseCode.Success && Error == null;

        /// <summary>
        /// 解析网站返回的数据
        /// </summary>
        /// <param name="html"></param>
        /// <exception cref="InvalidCastException"></exception>
        protected override void ParseHtml(string html)
        {
            // PopulateObject writes into this instance rather than creating a new one, so values
            // set before parsing remain unless the JSON overrides them.
            try { JsonConvert.PopulateObject(html, this); }
            catch (Exception e)
            {
                //string解析为对象模式发生异常
                Log.Error($"ParseHtmlError\r\n{Url}\r\n{html.SubstringSafe(0, 2000)}", e);
                // The log keeps at most 2000 characters of the text; the exception thrown carries
                // a network-check message with the parse error as its inner exception.
                throw new InvalidCastException("请检查网络连接或网络认证", e);
            }
        }

        /// <summary>
        /// 记录请求结果。
        /// 日志不上报
        /// </summary>
        /// <param name="prefix">日志前缀。</param>
        public void LogError(string prefix) => Log.Error(
            $"{prefix}\r\n[{GetType().FullName}] Code:{Code}; HttpStatusCode:{StatusCode}; {Message}\r\n{Html}",
            Error);

        /// <summary>
        /// 生成日志
        /// </summary>
        /// <returns></returns>
        public string BuildErrorLog() =>
            $"\r\n[{GetType().FullName}] Code:{Code}; HttpStatusCode:{StatusCode}; {Message}\r\n{Html}";
    }
}
