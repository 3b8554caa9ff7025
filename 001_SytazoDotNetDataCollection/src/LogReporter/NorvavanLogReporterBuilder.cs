using Sytazo.DotNet.DataCollection.LogReporter.NorvavanReporter;

namespace Sytazo.DotNet.DataCollection.LogReporter
{
    /// <summary>
    /// Norvavan 上报器构建者
    /// </summary>
    public class NorvavanLogReporterBuilder : RunningLoggerBuilder
    {
        /// <inheritdoc />
        public NorvavanLogReporterBuilder(string appId, string url, ILogAdapter logAdapter,
            IElasticSearchPropertiesProvider propertiesProvider)
            : base(new NorvavanLogReporter(appId, url, logAdapter), propertiesProvider)
        {
        }
    }
}
