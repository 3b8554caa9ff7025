using System.Net;

namespace Sytazo.IxvaVex.Foundation.Login.LoginModel
{
    /// <summary>
    /// 联登账号的保存或删除结果
    /// </summary>
    public class SsoOperationResult
    {
        public SsoOperationResult(bool success, HttpStatusCode statusCode, string message)
        {
            Success = success;
            StatusCode = statusCode;
            Message = message;
        }

        public bool Success { get; }

        public HttpStatusCode StatusCode { get; }

        public string Message { get; }
    }
}
