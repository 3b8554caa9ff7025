namespace ByteRTCWinCS
{
    public class ContextWrapper
    {
    }
}
