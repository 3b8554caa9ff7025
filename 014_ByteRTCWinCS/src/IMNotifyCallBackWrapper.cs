namespace ByteRTCWinCS
{
    public delegate void IMNotifyCallBackWrapper(IMNotifyWrapper notify, ContextWrapper context);
}
