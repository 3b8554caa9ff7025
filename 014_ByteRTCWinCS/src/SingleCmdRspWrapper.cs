namespace ByteRTCWinCS
{
    public class SingleCmdRspWrapper
    {
        /// <summary>
        /// 0 when the server took the command.
        /// </summary>
        public int code;
        public string msgid;
    }
}
