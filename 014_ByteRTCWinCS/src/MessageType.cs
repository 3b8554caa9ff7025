namespace ByteRTCWinCS
{
    public enum MessageType
    {
        CUSTOM,
        TEXT,
        COMMAND,
    }
}
