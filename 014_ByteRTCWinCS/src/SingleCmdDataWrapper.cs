namespace ByteRTCWinCS
{
    public class SingleCmdDataWrapper
    {
        public string msg;
        public byte[] originalData;
        public ushort fromPlatform;
        public string fromAppid;
        public string fromUid;
        public string msgid;
    }
}
