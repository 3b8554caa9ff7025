using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Reports business entries under fixed categories.
    /// </summary>
    public interface IBusinessElasticSearchReporter
    {
        void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message, Exception ex,
            IDictionary<string, string> info = null!);

        void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message, StackTrace stackTrace,
            IDictionary<string, string> info = null!);

        void Report(string type1, string type2, string type3, ErrorLevel errorLevel, string message, IDictionary<string, string> info = null!);

        void Report(string type1, Exception ex, string message, ErrorLevel errorLevel = ErrorLevel.Error);

        void Report(string type1, string type2, Exception ex, string message, ErrorLevel errorLevel = ErrorLevel.Error);

        void Report(string type1, string type2, string message, ErrorLevel errorLevel = ErrorLevel.Error);

        void Report(LogData data);
    }
}
