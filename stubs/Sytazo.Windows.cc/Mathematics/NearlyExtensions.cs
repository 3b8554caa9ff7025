// Stand-in for Sytazo.Windows.Mathematics.NearlyExtensions (the maker's WPF library).
using System;
using System.Windows;

namespace Sytazo.Windows.Mathematics
{
    /// <summary>
    /// Tolerant comparison as extension methods.
    /// </summary>
    public static class NearlyExtensions
    {
        public static bool Equals(this double value, double other, double tolerance) => Nearly.Equals(value, other, tolerance);

        public static bool Equals(this Vector value, Vector other, double tolerance) =>
            Nearly.Equals(value.X, other.X, tolerance) && Nearly.Equals(value.Y, other.Y, tolerance);

        public static bool Equals(this Point value, Point other, double tolerance) =>
            Nearly.Equals(value.X, other.X, tolerance) && Nearly.Equals(value.Y, other.Y, tolerance);
    }
}
