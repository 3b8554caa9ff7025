namespace ByteRTCWinCS
{
    public class TextContentWrapper : BaseContentWrapper
    {
        public string text;
    }
}
