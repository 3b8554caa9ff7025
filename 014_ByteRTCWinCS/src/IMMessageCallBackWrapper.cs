namespace ByteRTCWinCS
{
    public delegate void IMMessageCallBackWrapper(IMMessageWrapper message, ContextWrapper context);
}
