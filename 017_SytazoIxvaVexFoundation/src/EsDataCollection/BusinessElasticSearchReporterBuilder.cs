/*
 * Creates reporters that all share the running logger given to the constructor. Build with two
 * categories returns a BusinessElasticSearchReporter for them. Build<T> creates a T through its
 * parameterless constructor and then passes it the logger with SetRunningLogger, so T does not
 * need to take the logger in its constructor.
 */
using Sytazo.DotNet.DataCollection;
using Sytazo.IxvaVex.Api.EsDataCollection;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    class BusinessElasticSearchReporterBuilder : IBusinessElasticSearchReporterBuilder
    {
        public IRunningLogger RunningLogger { get; }

        public BusinessElasticSearchReporterBuilder(IRunningLogger runningLogger)
        {
            RunningLogger = runningLogger;
        }

        /// <inheritdoc />
        public IBusinessElasticSearchReporter Build(string category1, string category2)
        {
            return new BusinessElasticSearchReporter(RunningLogger, category1, category2);
        }

        /// <inheritdoc />
        public T Build<T>() where T : ElasticSearchReporter, new()
        {
            var reporter = new T();
            reporter.SetRunningLogger(RunningLogger);
            return reporter;
        }
    }
}
