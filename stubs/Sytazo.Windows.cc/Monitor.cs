// Stand-in for Sytazo.Windows.Monitor (the maker's WPF library): here one monitor, the primary screen.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Windows
{
    public class Monitor
    {
        public Rect PixelBounds { get; init; }

        public MonitorDpi Dpi { get; init; } = new MonitorDpi(1, 1);

        public static IReadOnlyList<Monitor> Devices => new[] { Primary };

        private static Monitor Primary => new Monitor
        {
            PixelBounds = new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight),
        };

        public static Monitor FromVisual(Visual visual)
        {
            var source = PresentationSource.FromVisual(visual);
            var dpi = source?.CompositionTarget is { } target ? new MonitorDpi(target.TransformToDevice.M11, target.TransformToDevice.M22) : new MonitorDpi(1, 1);
            return new Monitor
            {
                PixelBounds = new Rect(0, 0, SystemParameters.PrimaryScreenWidth * dpi.FactorX, SystemParameters.PrimaryScreenHeight * dpi.FactorY),
                Dpi = dpi,
            };
        }
    }

    public readonly record struct MonitorDpi(double FactorX, double FactorY);
}
