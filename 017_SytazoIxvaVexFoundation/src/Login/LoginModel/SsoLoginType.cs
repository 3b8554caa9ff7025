namespace Sytazo.IxvaVex.Foundation.Login.LoginModel;

/// <summary>
/// 联登账号的来源
/// </summary>
public enum SsoLoginType
{
    /// <summary>
    /// 注册在本机的联登账号
    /// </summary>
    Local,
}
