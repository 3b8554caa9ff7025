// Stand-in for the monitor type of the maker's WPF library (Sytazo.Windows): a monitor's bounds in
// pixels and its DPI.
using System.Windows;

namespace Sytazo.Windows
{
    public class MonitorInfo
    {
        public MonitorInfo(Rect pixelBounds, Dpi dpi)
        {
            PixelBounds = pixelBounds;
            Dpi = dpi;
        }

        public Rect PixelBounds { get; }

        public Dpi Dpi { get; }
    }
}
