using System;
using Sytazo.DotNet.DataCollection;
using Sytazo.IxvaVex.Api.EsDataCollection;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Reports exceptions nothing caught, with their exception type fields.
    /// </summary>
    internal class UnhandledExceptionEsDataReporter : IUnhandledExceptionReporter
    {
        private readonly EsLogDataCreator _logDataCreator;
        private readonly IRunningLogger _runningLogger;

        public UnhandledExceptionEsDataReporter(EsLogDataCreator logDataCreator, IRunningLogger runningLogger)
        {
            _logDataCreator = logDataCreator;
            _runningLogger = runningLogger;
        }

        public void Report(Exception exception, string source)
        {
            new CombineEsReporter(_runningLogger)
                .AddFilter(new ExceptionTypeFieldEsFilter()
                    .SetExceptionTypeField(log => log.DataType5)
                    .SetInnerExceptionTypeField(log => log.DataType6)
                    .SetMethodDigestField(log => log.DataType7))
                .Report(_logDataCreator.CreateUnhandledExceptionData(exception, source));
        }
    }
}
