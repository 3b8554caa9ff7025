// Stand-in for Sytazo.Paint.Framework.PictureOutlineDescription (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// An outline drawn around a picture.
    /// </summary>
    public class PictureOutlineDescription
    {
        public Brush? OutlineBrush { get; set; }

        public Geometry? OutlineGeometry { get; set; }

        public double OutlineThickness { get; set; }

        public LineType OutlineType { get; set; }
    }
}
