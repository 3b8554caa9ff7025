namespace ByteRTCWinCS
{
    public enum IMFeatureWrapper
    {
        CLOUDCONTROL,
    }
}
