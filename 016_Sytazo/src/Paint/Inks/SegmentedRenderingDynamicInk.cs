using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 分段呈现的实时墨迹：每段笔迹用一个 <see cref="StrokeVisual"/> 呈现，重绘只涉及当前段
    /// </summary>
    public abstract class SegmentedRenderingDynamicInk : DynamicInk
    {
        private readonly List<StrokeVisual> _strokeVisuals = new List<StrokeVisual>();

        protected SegmentedRenderingDynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
            : base(adornedElement, drawingAttributes)
        {
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
        }

        /// <summary>
        /// 正在书写的段
        /// </summary>
        protected StrokeVisual CurrentStrokeVisual { get; set; }

        /// <summary>
        /// 每段的点数
        /// </summary>
        protected int SegmentPointCount { get; set; }

        /// <summary>
        /// 开始新的一段
        /// </summary>
        protected virtual void CreateNewVisual()
        {
            CurrentStrokeVisual = new StrokeVisual(DrawingAttributes);
            AddVisual(CurrentStrokeVisual);
        }

        protected new void AddVisual(Visual visual)
        {
            if (visual is StrokeVisual strokeVisual)
            {
                _strokeVisuals.Add(strokeVisual);
            }

            base.AddVisual(visual);
        }

        public override Element AsStatic()
        {
            var strokes = _strokeVisuals.Where(x => x.Stroke != null).Select(x => x.Stroke).ToList();
            return ToInk(new CombinedStroke(strokes, DrawingAttributes));
        }

        /// <summary>
        /// 由各段合成的笔迹生成静态笔迹
        /// </summary>
        protected virtual Element ToInk(CombinedStroke stroke) => new Ink(stroke);
    }
}
