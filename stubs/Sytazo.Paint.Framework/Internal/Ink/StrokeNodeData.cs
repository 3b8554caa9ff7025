// Stand-in for Sytazo.Internal.Ink.StrokeNodeData (the maker's copy of WPF's internal ink geometry).
using System.Windows;

namespace Sytazo.Internal.Ink
{
    public struct StrokeNodeData
    {
        public static StrokeNodeData Empty => default;

        public StrokeNodeData(Point position, float pressure)
        {
            Position = position;
            PressureFactor = pressure;
            IsEmpty = false;
        }

        public Point Position { get; }

        public float PressureFactor { get; }

        public bool IsEmpty { get; } = true;
    }
}
