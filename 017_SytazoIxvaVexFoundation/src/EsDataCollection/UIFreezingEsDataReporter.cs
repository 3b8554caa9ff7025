using System;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Reports how long the UI thread stopped responding.
    /// </summary>
    internal class UIFreezingEsDataReporter : IUIFreezingEsDataReporter
    {
        private readonly IRunningLogger _runningLogger;

        public UIFreezingEsDataReporter(IRunningLogger runningLogger)
        {
            _runningLogger = runningLogger;
        }

        public void Report(long elapsedMilliseconds, string message)
        {
            new CombineEsReporter(_runningLogger).Report(new LogData
            {
                Category = LogDataCategory.Elapsed.ToString(),
                Category1 = "UIFreezing",
                NumberValue = elapsedMilliseconds,
                Message = message,
                LocalTimestamp = DateTime.UtcNow.ToTimeSpan(),
            });
        }
    }
}
