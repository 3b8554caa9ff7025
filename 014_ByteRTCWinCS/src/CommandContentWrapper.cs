namespace ByteRTCWinCS
{
    public class CommandContentWrapper : BaseContentWrapper
    {
        public string command;
    }
}
