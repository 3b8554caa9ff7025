using System.Net;

namespace Sytazo.IxvaVex.Foundation.Login.LoginModel;

/// <summary>
/// 联登账号的保存或删除结果
/// </summary>
public class SsoOperationResult
{
    public bool Success { get; set; }

    public string Message { get; set; } = "";

    public HttpStatusCode StatusCode { get; set; }
}
