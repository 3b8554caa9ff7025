// Stand-in for Sytazo.Paint.Framework.Controls.Texts.BorderDashArray (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    /// <summary>
    /// Dash arrays of text borders.
    /// </summary>
    public static class BorderDashArray
    {
        public static DoubleCollection Normal => new DoubleCollection();

        public static DoubleCollection Dash => new DoubleCollection { 4, 4 };

        public static DoubleCollection DotDash => new DoubleCollection { 1, 2, 4, 2 };

        public static DoubleCollection LongDash => new DoubleCollection { 8, 4 };
    }
}
