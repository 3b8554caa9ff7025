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
    }
}
