namespace Sytazo.IxvaVex.Foundation.Login.LoginModel
{
    /// <summary>
    /// Where co-login (SSO) accounts are kept.
    /// </summary>
    public enum SsoLoginType
    {
        /// <summary>
        /// 本机联登账号
        /// </summary>
        Local,
    }
}
