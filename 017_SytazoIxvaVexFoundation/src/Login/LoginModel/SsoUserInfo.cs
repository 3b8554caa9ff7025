using System.Collections.Generic;

namespace Sytazo.IxvaVex.Foundation.Login.LoginModel;

/// <summary>
/// 一个联登账号
/// </summary>
public class SsoUserInfo
{
    public string AppId { get; set; } = "";

    public IEnumerable<string> SysIcoUrl { get; set; } = new List<string>();

    public string Nickname { get; set; } = "";

    public string UserName { get; set; } = "";

    public string UserId { get; set; } = "";

    public string PhotoUrl { get; set; } = "";

    /// <summary>
    /// <see cref="SsoLoginType"/> 的名称
    /// </summary>
    public string Type { get; set; } = "";

    /// <summary>
    /// 注册时间（Unix 毫秒）
    /// </summary>
    public long TimeStamp { get; set; }

    public string Token { get; set; } = "";
}
