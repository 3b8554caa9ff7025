namespace TorleBex.Models
{
    /// <summary>
    /// 服务推送的已订阅事件
    /// </summary>
    public class VelsatecAiServiceEventArgs : EventArgs
    {
        public string? Event { get; init; }

        public string? SubEvent { get; init; }

        /// <summary>
        /// 事件数据的JSON文本
        /// </summary>
        public string? JsonData { get; init; }
    }
}
