namespace TorleBex.Models
{
    /// <summary>
    /// 局域网内发现的CCS Agent服务
    /// </summary>
    public class CCSAgentInfo
    {
        public string? Id { get; init; }

        public string? Address { get; init; }

        public int Port { get; init; }
    }
}
