namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// Where received data came from.
    /// </summary>
    public class MessageSources
    {
        public MessageSources(string appId, string uid, PlatformType platform, string msgId)
        {
            AppId = appId;
            Uid = uid;
            Platform = platform;
            MsgId = msgId;
        }

        public string AppId { get; }

        public string Uid { get; }

        public PlatformType Platform { get; }

        /// <summary>
        /// Empty for room commands.
        /// </summary>
        public string MsgId { get; }
    }
}
