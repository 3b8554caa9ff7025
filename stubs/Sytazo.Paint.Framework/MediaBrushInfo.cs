// Stand-in for Sytazo.Paint.Framework.MediaBrushInfo (the maker's whiteboard framework).
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// A slide background made of a WPF brush.
    /// </summary>
    public class MediaBrushInfo
    {
        public MediaBrushInfo(Brush brush) => Brush = brush;

        public Brush Brush { get; }
    }
}
