namespace ByteRTCWinCS
{
    public delegate void ConnectCallBackWrapper(string cid, string token);
}
