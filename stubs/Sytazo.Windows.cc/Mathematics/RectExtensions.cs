// Stand-in for Sytazo.Windows.Mathematics.RectExtensions (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Mathematics
{
    /// <summary>
    /// Rect helpers.
    /// </summary>
    public static class RectExtensions
    {
        public static Point Center(this Rect rect) => new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

        /// <summary>
        /// The rect grown by the given amount on each side (negative shrinks).
        /// </summary>
        public static Rect Expand(this Rect rect, double left, double top, double right, double bottom) =>
            new Rect(rect.X - left, rect.Y - top, System.Math.Max(0, rect.Width + left + right), System.Math.Max(0, rect.Height + top + bottom));
    }
}
