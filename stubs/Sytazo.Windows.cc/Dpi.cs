// Stand-in for Sytazo.Windows.Dpi (the maker's WPF library): a DPI scale factor, 1 at 96 DPI.
using System.Runtime.InteropServices;

namespace Sytazo.Windows
{
    public class Dpi
    {
        public Dpi(double factorX, double factorY)
        {
            FactorX = factorX;
            FactorY = factorY;
        }

        /// <summary>
        /// The system DPI, the one WPF uses for its device-independent units.
        /// </summary>
        public static Dpi System
        {
            get
            {
                var factor = GetDpiForSystem() / 96.0;
                return new Dpi(factor, factor);
            }
        }

        public double FactorX { get; }

        public double FactorY { get; }

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();
    }
}
