using System.Collections.Generic;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.DataCollection
{
    /// <summary>
    /// 日志上报的接口
    /// </summary>
    public interface ILogReporter
    {
        /// <summary>
        /// 上报日志
        /// </summary>
        /// <param name="data">日志数据</param>
        /// <returns>上报是否成功</returns>
        Task<bool> ReportLogAsync(LogData data);

        /// <summary>
        /// 上报日志
        /// </summary>
        /// <param name="data">日志数据</param>
        /// <returns>上报是否成功</returns>
        Task<bool> ReportLogAsync(IList<LogData> data);
    }
}
