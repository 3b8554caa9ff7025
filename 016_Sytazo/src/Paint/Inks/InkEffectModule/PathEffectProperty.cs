/*
 * Describes how a single main or shadow path is drawn: its displacement, its fill and stroke
 * styling, and a widen thickness. When the widen thickness is nonzero, the outline is rebuilt from
 * the ink points at that thickness.
 */
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 路径效果属性
    /// </summary>
    public class PathEffectProperty
    {
        public Vector Offset { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        public DoubleCollection StrokeDashArray { get; set; }

        public double StrokeDashOffset { get; set; }

        public PenLineCap StrokeDashCap { get; set; }

        public double WidenStrokeThickness { get; set; }
    }
}
