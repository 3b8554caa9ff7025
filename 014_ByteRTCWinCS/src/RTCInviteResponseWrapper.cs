namespace ByteRTCWinCS
{
    public class RTCInviteResponseWrapper
    {
    }
}
