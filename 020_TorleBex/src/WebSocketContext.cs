namespace TorleBex
{
    /// <summary>
    /// 本地AI服务WebSocket连接的设置
    /// </summary>
    public class WebSocketContext
    {
        /// <summary>
        /// 本地AI服务地址
        /// </summary>
        public Uri Uri { get; init; } = new("ws://127.0.0.1:17890/");

        public TimeSpan ConnectTimeout { get; init; } = TimeSpan.FromSeconds(3);

        public TimeSpan RequestTimeout { get; init; } = TimeSpan.FromSeconds(10);

        /// <summary>
        /// 断开后每隔此时间重连一次
        /// </summary>
        public TimeSpan ReconnectInterval { get; init; } = TimeSpan.FromSeconds(5);
    }
}
