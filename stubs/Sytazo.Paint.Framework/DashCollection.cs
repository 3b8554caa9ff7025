// Stand-in for Sytazo.Paint.Framework.DashCollection (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Dash arrays of the board line styles.
    /// </summary>
    public static class DashCollection
    {
        public static DoubleCollection Normal => new DoubleCollection();

        public static DoubleCollection Dash => new DoubleCollection { 4, 4 };

        public static DoubleCollection DotDash => new DoubleCollection { 1, 2, 4, 2 };

        public static DoubleCollection LongDash => new DoubleCollection { 8, 4 };
    }
}
