// Stand-in for Sytazo.Internal.Ink.StrokeNodeOperations (the maker's copy of WPF's internal ink geometry).
using System.Windows;
using System.Windows.Ink;

namespace Sytazo.Internal.Ink
{
    /// <summary>
    /// The tip shape stroke nodes are built with.
    /// </summary>
    public class StrokeNodeOperations
    {
        private StrokeNodeOperations(StylusShape nodeShape)
        {
            Size = new Size(nodeShape.Width, nodeShape.Height);
            IsEllipse = nodeShape is EllipseStylusShape;
        }

        public Size Size { get; }

        public bool IsEllipse { get; }

        public static StrokeNodeOperations CreateInstance(StylusShape nodeShape) => new StrokeNodeOperations(nodeShape);
    }
}
