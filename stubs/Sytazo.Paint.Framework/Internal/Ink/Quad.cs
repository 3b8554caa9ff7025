// Stand-in for Sytazo.Internal.Ink.Quad (the maker's copy of WPF's internal ink geometry).
using System.Windows;

namespace Sytazo.Internal.Ink
{
    public struct Quad
    {
        public static Quad Empty => default;

        public Quad(Point a, Point b, Point c, Point d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            IsEmpty = false;
        }

        public Point A { get; }

        public Point B { get; }

        public Point C { get; }

        public Point D { get; }

        public bool IsEmpty { get; } = true;
    }
}
