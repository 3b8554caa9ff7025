using Sytazo.InstantMessaging.DataModel;

namespace Sytazo.InstantMessaging.MessageNotification
{
    /// <summary>
    /// Receives the data of the notifications of one <see cref="DataModel.NotifyType"/>.
    /// </summary>
    public interface INotifyHandler
    {
        NotifyType NotifyType { get; }

        void NotifyCallback(string data);
    }
}
