using System;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Reports exceptions nothing caught.
    /// </summary>
    public interface IUnhandledExceptionReporter
    {
        void Report(Exception exception, string source);
    }
}
