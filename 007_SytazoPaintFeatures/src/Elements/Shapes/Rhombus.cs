/*
 * Diamond whose four key points sit at the edge midpoints of a 150 by 150 box, with no adjustable
 * handle. The text editor takes 60 percent of the shape's width.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class Rhombus : ShapeBase
    {
        public Rhombus()
        {
            KeyPoints = new PointCollection
            {
                new Point(75, 0), new Point(150, 75), new Point(75, 150), new Point(0, 75)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult()
            {
                Width = 0.6 * size.Width
            };
        }
    }
}
