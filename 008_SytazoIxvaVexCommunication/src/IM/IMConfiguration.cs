using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Communication.IM
{
    /// <summary>
    /// 即时通讯服务器的连接配置。
    /// </summary>
    internal class IMConfiguration : Configuration
    {
        public string ImHost => GetString(nameof(ImHost)) ?? string.Empty;

        public string AppId => GetString(nameof(AppId)) ?? string.Empty;

        public string AppCode => GetString(nameof(AppCode)) ?? string.Empty;

        public string Token => GetString(nameof(Token)) ?? string.Empty;
    }
}
