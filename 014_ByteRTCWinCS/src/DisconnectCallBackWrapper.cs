namespace ByteRTCWinCS
{
    public delegate void DisconnectCallBackWrapper(int code, string message);
}
