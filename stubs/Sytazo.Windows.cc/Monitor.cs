// Stand-in for Sytazo.Windows.Monitor (the maker's WPF library): a monitor's bounds in pixels and
// its DPI.
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows
{
    public class Monitor
    {
        public Monitor(Rect pixelBounds, Dpi dpi)
        {
            PixelBounds = pixelBounds;
            Dpi = dpi;
        }

        public Rect PixelBounds { get; }

        public Dpi Dpi { get; }

        /// <summary>
        /// Here one monitor, the primary screen.
        /// </summary>
        public static IReadOnlyList<Monitor> Devices
        {
            get
            {
                var dpi = Dpi.System;
                return new[]
                {
                    new Monitor(new Rect(0, 0, SystemParameters.PrimaryScreenWidth * dpi.FactorX, SystemParameters.PrimaryScreenHeight * dpi.FactorY), dpi),
                };
            }
        }
    }
}
