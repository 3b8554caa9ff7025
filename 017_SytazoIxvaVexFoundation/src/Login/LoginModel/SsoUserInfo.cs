using System.Collections.Generic;

namespace Sytazo.IxvaVex.Foundation.Login.LoginModel
{
    /// <summary>
    /// 一个联登账号
    /// </summary>
    public class SsoUserInfo
    {
        public string AppId { get; set; } = string.Empty;

        public IEnumerable<string> SysIcoUrl { get; set; } = new List<string>();

        public string UserId { get; set; } = string.Empty;

        public string Token { get; set; } = string.Empty;

        public string Nickname { get; set; } = string.Empty;

        public string UserName { get; set; } = string.Empty;

        public string PhotoUrl { get; set; } = string.Empty;

        public string Type { get; set; } = string.Empty;

        public long TimeStamp { get; set; }
    }
}
