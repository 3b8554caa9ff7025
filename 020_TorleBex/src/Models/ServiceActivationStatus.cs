namespace TorleBex.Models
{
    public class ServiceActivationStatus
    {
        public bool IsActivated { get; init; }

        /// <summary>
        /// 激活服务的CCS节点
        /// </summary>
        public string? CCSId { get; init; }
    }
}
