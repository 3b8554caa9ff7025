namespace ByteRTCWinCS
{
    public enum MessageTargetType
    {
        SINGLE,
        ROOM,
    }
}
