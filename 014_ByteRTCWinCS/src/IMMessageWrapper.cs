namespace ByteRTCWinCS
{
    public class IMMessageWrapper
    {
        public MessageType msgType;
        public BaseContentWrapper content;
        public string fromId;
        public string fromName;
        public ulong msgId;
        public MessageTargetType targetType;
        public ulong time;
    }
}
