/*
 * Element that draws a stroke collection directly and redraws whenever strokes are added to it or
 * removed from it. The parameterless form starts with an empty collection.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    [Obsolete("在maxhub完成合并，删除这个类")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    class TempInkContainer : UIElement
    {
        private readonly StrokeCollection _strokes;

        public TempInkContainer(StrokeCollection strokes)
        {
            _strokes = strokes;
            // Only collection changes trigger a redraw; editing a stroke already in the collection
            // does not raise StrokesChanged.
            _strokes.StrokesChanged += Strokes_StrokesChanged;
        }

        public TempInkContainer() : this(new StrokeCollection())
        {
        }

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        public StrokeCollection Strokes => _strokes;

        protected override void OnRender(DrawingContext drawingContext)
        {
            Strokes.Draw(drawingContext);
        }
    }
}
