namespace ByteRTCWinCS
{
    public class RTCOnRecvResponseWrapper
    {
    }
}
