namespace ByteRTCWinCS
{
    public class RoomCmdRspWrapper
    {
        /// <summary>
        /// 0 when the server took the command.
        /// </summary>
        public int code;
    }
}
