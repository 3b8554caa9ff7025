namespace ByteRTCWinCS
{
    public class RTCUidWrapper
    {
    }
}
