namespace ByteRTCWinCS
{
    public class RoomCmdDataWrapper
    {
        public ulong roomid;
        public string msg;
        public byte[] originalData;
        public ulong time;
        public ushort fromPlatform;
        public string fromAppid;
        public string fromUid;
    }
}
