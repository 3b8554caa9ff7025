namespace ByteRTCWinCS
{
    public class SendMessageResponseWrapper : BaseResponseWrapper
    {
        public ulong msgId;
    }
}
