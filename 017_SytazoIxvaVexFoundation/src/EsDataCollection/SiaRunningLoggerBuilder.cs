/*
 * Builds the running logger by pairing an ES reporter with a property provider, then attaching the
 * ES log data filter and the stack trace digest generator before calling Build.
 */
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Generators;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection;

/// <summary>
/// Sia 运行日志构建
/// </summary>
internal static class SiaRunningLoggerBuilder
{
    /// <summary>
    /// 构建
    /// </summary>
    /// <returns></returns>
    public static IRunningLogger Build()
    {
        return new RunningLoggerBuilder(new EsLogReporter(),new ElasticSearchPropertiesProvider())
            .ConfigLogDataFilter(new EsLogDataFilter())
            .ConfigStackTraceDigestGenerator(new StackTraceDigestGenerator())
            .Build();
    }
}
