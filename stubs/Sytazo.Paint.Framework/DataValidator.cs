// Stand-in for Sytazo.Paint.Framework.DataValidator (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public static class DataValidator
    {
        public static bool IsRectValid(Rect rect) =>
            !rect.IsEmpty && !double.IsNaN(rect.X) && !double.IsNaN(rect.Y) && !double.IsNaN(rect.Width) && !double.IsNaN(rect.Height)
            && !double.IsInfinity(rect.Width) && !double.IsInfinity(rect.Height);
    }
}
