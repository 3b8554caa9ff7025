// Stand-in for Sytazo.Paint.Performance.IPerformanceReporter (the maker's paint performance library).

namespace Sytazo.Paint.Performance
{
    public interface IPerformanceReporter
    {
        void Report(MetricsPerformanceData data);
    }
}
