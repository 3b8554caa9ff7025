// Stand-in for Sytazo.Paint.Framework.ElementHitTester (the maker's whiteboard framework).
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Finds the topmost element under a point of a slide.
    /// </summary>
    public static class ElementHitTester
    {
        public static Element? HitElement(Visual container, Point point, double tolerance, ElementHitTestLevel level, bool includeInner = false)
        {
            if (container is Slide slide)
            {
                return slide.Elements.Reverse().FirstOrDefault(e =>
                {
                    var bounds = e.Bounds;
                    bounds.Inflate(tolerance, tolerance);
                    return bounds.Contains(point);
                });
            }

            return null;
        }
    }
}
