namespace TorleBex.Models
{
    public class VelsatecAiServiceConnectionStatusChangedEventArgs : EventArgs
    {
        public VelsatecAiServiceConnectionStatusChangedEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
