namespace Sytazo.IxvaVex.WebRtcAssistant.Message
{
    /// <summary>
    /// Message ids in the WebRtc category. Odd ids go from phone to display and even ids go back,
    /// each reply being one above its request, e.g. 711 then 712.
    /// </summary>
    internal class WebRtcMessageIds
    {
        /// <summary>
        /// 询问协议版本
        /// </summary>
        public const int RequestProtocolVersion = 701;

        /// <summary>
        /// 返回协议版本
        /// </summary>
        public const int ResponseProtocolVersion = 702;

        /// <summary>
        /// 客户端请求投屏
        /// </summary>
        public const int StartMirror = 711;
        
        /// <summary>
        /// 服务端回复客户端投屏请求，携带有 WebRTC SDP
        /// </summary>
        public const int StartMirrorReply = 712;
        
        /// <summary>
        /// 客户端给服务端发送 ICE 候选地址
        /// </summary>
        public const int ReceiveCanditates = 713;
        
        /// <summary>
        /// 服务端给客户端发送 ICE 候选地址
        /// </summary>
        public const int SendCanditates = 714;
        
        /// <summary>
        /// 客户端请求结束投屏
        /// </summary>
        public const int MobileEndMirror = 715;
        
        /// <summary>
        /// 服务端通知客户端投屏已结束
        /// </summary>
        public const int NotifyEndMirror = 716;

        /// <summary>
        /// 客户端旋转屏幕
        /// </summary>
        public const int MobileOrientationChange = 721;
    }
}
