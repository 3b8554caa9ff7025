namespace TorleBex.Models
{
    /// <summary>
    /// 请求的执行结果
    /// </summary>
    public class VelsatecAiServiceExecutionResult
    {
        /// <summary>
        /// 0 为成功
        /// </summary>
        public int Code { get; init; }

        public string? Message { get; init; }

        public bool IsSuccess => Code == 0;
    }
}
