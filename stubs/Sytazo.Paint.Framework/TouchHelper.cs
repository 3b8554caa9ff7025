// Stand-in for Sytazo.Paint.Framework.TouchHelper (the maker's whiteboard framework).
using System.Linq;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    public static class TouchHelper
    {
        private static int _touchPointsCount;

        static TouchHelper()
        {
            // Every frame reports a point per active touch; those lifting in this frame are no longer down.
            Touch.FrameReported += (_, e) => _touchPointsCount = e.GetTouchPoints(null).Count(point => point.Action != TouchAction.Up);
        }

        public static int GetTouchPointsCount() => _touchPointsCount;
    }
}
