namespace ByteRTCWinCS
{
    public class RTCMessageDataWrapper
    {
    }
}
