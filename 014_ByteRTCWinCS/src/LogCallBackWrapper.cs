namespace ByteRTCWinCS
{
    public delegate void LogCallBackWrapper(string file, int line, string func, int severity, string content);
}
