// Stand-in for Sytazo.Windows.MonitorExtensions (the maker's WPF library).
using System.Windows.Media;

namespace Sytazo.Windows
{
    public static class MonitorExtensions
    {
        /// <summary>
        /// The monitor the visual is shown on.
        /// </summary>
        public static Monitor GetMonitor(this Visual visual) => Monitor.FromVisual(visual);

        /// <summary>
        /// Device pixels per WPF unit on each axis where the visual is shown.
        /// </summary>
        public static System.Windows.Size GetScalingRatioToDevice(this Visual visual)
        {
            var dpi = Monitor.FromVisual(visual).Dpi;
            return new System.Windows.Size(dpi.FactorX, dpi.FactorY);
        }
    }
}
