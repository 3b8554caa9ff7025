namespace TorleBex.Models
{
    public class VelsatecAiServiceExecutionResult<T> : VelsatecAiServiceExecutionResult
    {
        public T? Data { get; init; }
    }
}
