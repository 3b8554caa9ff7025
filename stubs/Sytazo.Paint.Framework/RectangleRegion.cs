// Stand-in for Sytazo.Paint.Framework.RectangleRegion (the maker's whiteboard framework).
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Framework
{
    public class RectangleRegion : Region
    {
        public RectangleRegion(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; }

        public double Top { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
