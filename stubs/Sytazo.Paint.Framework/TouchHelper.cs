// Stand-in for Sytazo.Paint.Framework.TouchHelper (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    public static class TouchHelper
    {
        public static int GetTouchPointsCount() => 0;

        public static int GetTouchPointsCount(UIElement element) => element.TouchesOver is System.Collections.Generic.IEnumerable<TouchDevice> touches ? System.Linq.Enumerable.Count(touches) : 0;
    }
}
