using System.Collections.Generic;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Reports diagnosis entries.
    /// </summary>
    public interface IEsDiagnosisReporter
    {
        void Report(string type1, string type2, string message, IList<string> tags = null!);

        void Report(string type1, string type2, long value, string message);

        void Report(LogData data);
    }
}
