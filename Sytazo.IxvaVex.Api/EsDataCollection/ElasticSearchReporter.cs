using Sytazo.DotNet.DataCollection;

namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Base of reporters built by type; they get the running logger after construction.
    /// </summary>
    public abstract class ElasticSearchReporter
    {
        protected IRunningLogger? RunningLogger { get; private set; }

        public void SetRunningLogger(IRunningLogger runningLogger) => RunningLogger = runningLogger;
    }
}
