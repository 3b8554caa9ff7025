namespace ByteRTCWinCS
{
    public class RTCInviteDataWrapper
    {
    }
}
