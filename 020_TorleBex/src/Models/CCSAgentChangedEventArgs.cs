namespace TorleBex.Models
{
    public class CCSAgentChangedEventArgs : EventArgs
    {
        public CCSAgentChangedEventArgs(CCSServiceChangedInfo info)
        {
            Info = info;
        }

        public CCSServiceChangedInfo Info { get; }
    }
}
