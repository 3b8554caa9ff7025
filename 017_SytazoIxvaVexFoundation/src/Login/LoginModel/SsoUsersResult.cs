using System.Collections.Generic;

namespace Sytazo.IxvaVex.Foundation.Login.LoginModel
{
    /// <summary>
    /// 联登账号列表
    /// </summary>
    public class SsoUsersResult
    {
        public IEnumerable<SsoUserInfo> UsersData { get; set; } = new List<SsoUserInfo>();
    }
}
