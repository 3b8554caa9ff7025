namespace ByteRTCWinCS
{
    public class RTCUidDataWrapper
    {
    }
}
