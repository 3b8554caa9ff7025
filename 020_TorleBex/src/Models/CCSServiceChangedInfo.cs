namespace TorleBex.Models
{
    public class CCSServiceChangedInfo
    {
        /// <summary>
        /// 变化后的CCS Agent，为空表示已无可用的CCS Agent
        /// </summary>
        public CCSAgentInfo? CCSAgent { get; init; }
    }
}
