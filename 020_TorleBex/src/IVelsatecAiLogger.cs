namespace TorleBex
{
    /// <summary>
    /// AI服务客户端使用的日志器
    /// </summary>
    public interface IVelsatecAiLogger
    {
        void Info(string message);

        void Error(string message);

        void Error(string message, Exception exception);

        void Info(string[] tags, string message);

        void Error(string[] tags, string message);

        void Error(string[] tags, string message, Exception exception);
    }
}
