// Stand-in for Sytazo.Paint.Framework.Partial.ElementPartialData (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Windows;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Paint.Framework.Partial
{
    /// <summary>
    /// Parts (line rectangles) of an element and how they are laid out.
    /// </summary>
    public class ElementPartialData
    {
        public ElementPartialData(LayoutDirection direction, IList<Rect> parts)
        {
            Direction = direction;
            Parts = parts;
        }

        public LayoutDirection Direction { get; }

        public IList<Rect> Parts { get; }
    }
}
