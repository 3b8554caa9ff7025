namespace ByteRTCWinCS
{
    public class IMNotifyWrapper
    {
        public int NotifyId { get; set; }

        public string NotifyData { get; set; }
    }
}
