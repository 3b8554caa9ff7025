namespace ByteRTCWinCS
{
    /// <summary>
    /// The body of a message; the subclass tells which <see cref="MessageType"/> it carries.
    /// </summary>
    public class BaseContentWrapper
    {
        public string extras;
    }
}
