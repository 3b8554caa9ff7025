// Stand-in for Sytazo.Paint.Framework.DebugConsolePerformanceReporter (the maker's whiteboard framework).
using Sytazo.Paint.Performance;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Writes every measurement to the debug output.
    /// </summary>
    public class DebugConsolePerformanceReporter : IPerformanceReporter
    {
        public void Report(MetricsPerformanceData data) => System.Diagnostics.Debug.WriteLine(data);
    }
}
