// Stand-in for Sytazo.Paint.Performance.IContinuousProgressPerformanceCollector (the maker's paint performance library).
using System.Windows.Threading;

namespace Sytazo.Paint.Performance
{
    public interface IContinuousProgressPerformanceCollector
    {
        void CollectUIDelay(DispatcherPriority priority = DispatcherPriority.Background);

        void End();
    }
}
