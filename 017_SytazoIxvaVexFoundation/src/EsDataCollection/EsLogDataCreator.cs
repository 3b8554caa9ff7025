using System;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api.EsDataCollection;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Builds the entries of exceptions nothing caught.
    /// </summary>
    internal class EsLogDataCreator
    {
        public LogData CreateUnhandledExceptionData(Exception exception, string source)
        {
            return new LogData
            {
                Category = LogDataCategory.Diagnosis.ToString(),
                Category1 = "UnhandledException",
                DataType1 = source,
                Priority = (long)ErrorLevel.Error,
                Exception = exception,
                Message = exception.Message,
            };
        }
    }
}
