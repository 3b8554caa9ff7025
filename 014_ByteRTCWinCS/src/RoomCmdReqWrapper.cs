namespace ByteRTCWinCS
{
    public class RoomCmdReqWrapper
    {
        public ulong roomId;
        public byte[] msg;
        public uint ttl;
    }
}
