// Stand-in for Sytazo.Paint.Framework.ManipulatingRoutedEventArgs (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    public class ManipulatingRoutedEventArgs : TransformRoutedEventArgs
    {
        public ManipulatingRoutedEventArgs(Slide slide, IEnumerable<Element> elements)
            : base(Transformer.TransformDeltaEvent, slide, elements.ToList())
        {
        }

        public Matrix TransformMatrix { get; set; } = Matrix.Identity;

        public bool IsAbsoluteMatrix { get; set; }

        public Vector BoardDeltaOffset { get; set; }

        public double BoardDeltaScale { get; set; } = 1;
    }
}
