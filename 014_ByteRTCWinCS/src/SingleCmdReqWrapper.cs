using System.Collections.Generic;
namespace ByteRTCWinCS
{
    public class SingleCmdReqWrapper
    {
        public byte[] msg;
        public string toAppid;
        public List<ushort> toPlatform;
        public List<string> toUid;
        public uint ttl;
    }
}
