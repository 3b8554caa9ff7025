namespace ByteRTCWinCS
{
    public enum IMSdkLogSeverity
    {
        Info,
    }
}
