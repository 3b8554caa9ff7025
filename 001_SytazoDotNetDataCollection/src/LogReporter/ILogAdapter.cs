using System;

namespace Sytazo.DotNet.DataCollection.LogReporter
{
    /// <summary>
    /// 日志适配器接口
    /// </summary>
    public interface ILogAdapter
    {
        /// <summary>
        /// 记录一般信息
        /// </summary>
        /// <param name="info">发生了可以标记的信息</param>
        void LogInformation(string info);

        /// <summary>
        /// 记录警告
        /// </summary>
        /// <param name="ex">发生了可恢复的异常时的异常对象</param>
        /// <param name="info">发生了可以被标记的警告信息</param>
        void LogWarning(Exception ex, string info);

        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="ex">异常对象</param>
        /// <param name="info">希望被标记的额外信息</param>
        void LogError(Exception ex, string info);
    }
}
