namespace ByteRTCWinCS
{
    public enum IMSdkMode
    {
        CLOUDCONTROL,
    }
}
