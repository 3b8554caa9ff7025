namespace ByteRTCWinCS
{
    /// <summary>
    /// What an async single command returns at once; its result comes later through the async
    /// callback with the same sequence number.
    /// </summary>
    public class SingleCmdAsyncRspWrapper
    {
        public long sequenceNumber;
    }
}
