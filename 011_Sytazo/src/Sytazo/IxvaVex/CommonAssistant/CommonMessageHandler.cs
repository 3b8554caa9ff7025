/*
 * Registers two request handlers on the message dispatcher. One replies with the IP addresses of
 * the current networks; the other replies with every message ID the dispatcher has registered.
 */
using Sytazo.NorvavanNote.Utils;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using System.Linq;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.CommonAssistant
{
    public static class CommonMessageHandler
    {
        public static void Start()
        {
            var dispatcher = Composition.Container.Current.Get<IMessageDispatcher>();
            dispatcher.RegisterMessageType<object>(99999, 9009, OnRequestIPAddresses);
            dispatcher.RegisterMessageType<object>(99999, 9015, OnRequestSupportedMessageIds);
        }

        private static void OnRequestIPAddresses(ICommunicationClient client, Message<MessageContent<object>, object> message)
        {
            // The network lookup and the reply run on a thread-pool task, so the dispatcher
            // callback returns at once.
            Task.Run(() =>
            {
                var ips = NetworkMonitoring.GetCurrentNetworks().Select(x => x.IPAddress).ToList();
                client.Send(message.MakeResponse(99999, 9010, new { IPAddresses = ips }));
            });
        }

        private static void OnRequestSupportedMessageIds(ICommunicationClient client, Message<MessageContent<object>, object> message)
        {
            // The ID list is read when the request arrives, so it includes handlers registered
            // after Start, such as the network penetration ones.
            var ids = Composition.Container.Current.Get<IMessageDispatcher>().GetRegisteredMessageIds();
            client.Send(message.MakeResponse(99999, 9016, new { MessageIds = ids, TraceID = message.TraceID }));
        }
    }
}
