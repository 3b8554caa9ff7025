namespace Sytazo.Udi;

/// <summary>
/// 供 Udi 客户端使用的日志使用接口
/// </summary>
public interface ILogger
{
    /// <summary>
    /// 写入 Info 等级的记录
    /// </summary>
    void Info(string message, Exception? exception = null);
    
    /// <summary>
    /// 写入 Warn 等级的记录
    /// </summary>
    void Warn(string message, Exception? exception = null);
    
    /// <summary>
    /// 写入 Error 等级的记录
    /// </summary>
    void Error(string message, Exception? exception = null);
}
