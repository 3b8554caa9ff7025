using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.DataCollection.Filter
{
    /// <summary>
    /// 所有实现该规范的类，都可以在发生崩溃后，根据修改后的LogData内容获取其他日志类型信息
    /// </summary>
    public interface ILogDataFilter
    {
        /// <summary>
        /// 实现日志分析器的判断方法。特定意义的日志在该方法中会被做相应的处理并返回；不需要处理的日志对象会被原封不动地返回
        /// </summary>
        /// <param name="logData"></param>
        /// <returns></returns>
        LogData Filter(LogData logData);
    }
}
