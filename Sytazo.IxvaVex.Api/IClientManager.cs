using System;
using System.Collections.Generic;
using Sytazo.IxvaVex.Api.Communication;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The phones and tablets connected to this PC.
    /// </summary>
    public interface IClientManager
    {
        event EventHandler<ClientChangedEventArgs>? ClientChanged;

        List<IClient> GetClients();

        IClient? GetByCommunicationClient(ICommunicationClient communicationClient);
    }
}
