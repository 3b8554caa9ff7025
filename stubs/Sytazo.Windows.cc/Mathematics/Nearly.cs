// Stand-in for Sytazo.Windows.Mathematics.Nearly (the maker's WPF library).
using System;

namespace Sytazo.Windows.Mathematics
{
    /// <summary>
    /// Comparison of doubles within a tolerance.
    /// </summary>
    public static class Nearly
    {
        public const double DefaultTolerance = 1e-7;

        public static bool Equals(double a, double b) => Equals(a, b, DefaultTolerance);

        public static bool Equals(double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance || a.Equals(b);

        public static bool Equals(System.Windows.Size a, System.Windows.Size b, double tolerance) =>
            Equals(a.Width, b.Width, tolerance) && Equals(a.Height, b.Height, tolerance);

        public static bool Equals(System.Windows.Vector a, System.Windows.Vector b, double tolerance) =>
            Equals(a.X, b.X, tolerance) && Equals(a.Y, b.Y, tolerance);

        public static bool Equals(System.Windows.Point a, System.Windows.Point b, double tolerance) =>
            Equals(a.X, b.X, tolerance) && Equals(a.Y, b.Y, tolerance);
    }
}
