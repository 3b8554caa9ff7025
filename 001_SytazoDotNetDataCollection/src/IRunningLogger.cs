using System.Collections.Generic;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.DataCollection
{
    /// <summary>
    /// 运行日志处理接口
    /// </summary>
    public interface IRunningLogger
    {
        /// <summary>
        /// 日志上报服务
        /// </summary>
        ILogReporter Reporter { get; }

        /// <summary>
        /// 日志记录
        /// </summary>
        /// <param name="data">日志数据</param>
        Task LogAsync(LogData data);

        /// <summary>
        /// 记录日志列表
        /// </summary>
        /// <param name="data">日志信息</param>
        Task<bool> LogListAsync(IList<LogData> data);
    }
}
