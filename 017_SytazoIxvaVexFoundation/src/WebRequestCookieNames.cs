namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// WebRequest CookieNames 类
    /// </summary>
    internal class WebRequestCookieNames
    {
        /// <summary>
        /// 令牌名称
        /// </summary>
        public const string TokenCookieName = "x-auth-token";

        /// <summary>
        /// 应用名称
        /// </summary>
        public const string AppCookieName = "x-auth-app";

        /// <summary>
        /// 客户端版本
        /// </summary>
        public const string ClientVersionCookieName = "client_version";

        /// <summary>
        /// 客户端构建版本
        /// </summary>
        public const string ClientBuildVersionCookieName = "client_build_version";

        /// <summary>
        /// 时间戳
        /// </summary>
        public const string TimestampCookieName = "x-auth-timestamp";

        /// <summary>
        /// 签名
        /// </summary>
        public const string SignCookieName = "x-auth-sign";

        /// <summary>
        /// TraceId
        /// </summary>
        public const string TraceId = "X-APM-TraceId";
    }
}
