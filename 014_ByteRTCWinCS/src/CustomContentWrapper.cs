namespace ByteRTCWinCS
{
    public class CustomContentWrapper : BaseContentWrapper
    {
        public string custom;
    }
}
