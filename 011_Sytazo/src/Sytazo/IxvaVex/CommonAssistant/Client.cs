/*
 * Represents one peer that has completed the handshake. It holds the peer's connection, the
 * identity it sent, and a last-heartbeat time that the client manager refreshes and checks.
 */
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.CommonAssistant.Messages;
using System;

namespace Sytazo.IxvaVex.CommonAssistant
{
    class Client : IClient
    {
        public Client(ICommunicationClient communicationClient, string appCode, string name, string id, string uid)
        {
            CommunicationClient = communicationClient;
            LastHeartBeatTime = DateTime.Now;
            AppCode = appCode;
            // Exactly one app code string yields ClientType.Easinote; any other value, including
            // null, yields SIAVelsatecApp.
            Type = AppCode == "NorvavanNoteApp" ? ClientType.Easinote : ClientType.SIAVelsatecApp;
            Name = name;
            ID = id;
            Uid = uid;
        }

        public ICommunicationClient CommunicationClient { get; }
        public DateTime LastHeartBeatTime { get; set; }
        public string AppCode { get; }
        public ClientType Type { get; }
        public string Name { get; }
        public string ID { get; }
        public string Uid { get; }

        public void Disconnect(DisconnectReason disconnectReason)
        {
            // The reason message is sent before Stop, so it goes out while the connection is still
            // open.
            CommunicationClient.Send(99999, 9008, new DisconnectFromPCMessageBody() { Reason = disconnectReason }, false);
            CommunicationClient.Stop();
        }
    }
}
