using System;

namespace Sytazo.IxvaVex.Api
{
    public class ClientChangedEventArgs : EventArgs
    {
        public ClientChangedEventArgs(IClient[] addedClients, IClient[] removedClients)
        {
            AddedClients = addedClients;
            RemovedClients = removedClients;
        }

        public IClient[] AddedClients { get; }

        public IClient[] RemovedClients { get; }
    }
}
