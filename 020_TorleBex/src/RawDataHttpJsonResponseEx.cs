/*
 * Adds an abstract business error code and message to the raw-data response, treating a reply as a
 * business success only when ErrorCode is 0 and Error is null.
 */
using Sytazo.Net.Http;

namespace TorleBex
{
    /// <summary>
    /// 业务定制化的原始数据响应
    /// </summary>
    public abstract class RawDataHttpJsonResponseEx : RawDataHttpJsonResponse
    {
        public override bool IsSuccessBusiness => this.ErrorCode == 0 && Error == null;

        public abstract int ErrorCode { get; set; }
        public abstract string Message { get; set; }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        /// <returns></returns>
        public string GetErrorInfo()
            => $"({(int)this.StatusCode}-{this.StatusCode}-{this.ErrorCode}) {Message} {Error}";
    }
}
