namespace TorleBex.Models
{
    /// <summary>
    /// 已激活某服务的CCS节点
    /// </summary>
    public class ActivationCCSInfo
    {
        public string? CCSId { get; init; }

        public string? Address { get; init; }

        public int Port { get; init; }
    }
}
