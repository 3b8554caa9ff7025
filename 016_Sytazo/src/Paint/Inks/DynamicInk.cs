/*
 * Base for an adorner that draws a stroke live while the pointer moves. Derived types receive each
 * incoming point through OnAppendPoint and draw it by adding or removing child visuals, which the
 * layout overrides expose as this adorner's visual children. Input arrives through AppendPoints or
 * AppendInkPoint; both first copy the raw point into StrokePointDetailsList when
 * NeedCollectStrokeDetails is set. The constructor fixes the drawing attributes, the creation time
 * and a frozen pen with round caps built from their color and width. AsStatic is left to derived
 * types, to turn the live drawing into a finished Element.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 自绘-动态墨水
    /// </summary>
    /// <remarks>
    /// 主板上为提高性能复用DynamicInk对象，会导致上一个事件影响下一个事件 <br/>  
    /// 因此 PhotoShows 不复用 DynamicInk 对象，确保 IsPenMove、IsPenUp 事件均使用新的 DynamicInk 对象，避免上一个事件造成影响。
    /// </remarks>
    public abstract class DynamicInk : Adorner
    {
        /// <summary>
        /// Created with this adorner as parent, so added visuals join its visual tree and are
        /// reported through GetVisualChild and VisualChildrenCount.
        /// </summary>
        private readonly VisualCollection _visualCollection;

        protected DynamicInk(UIElement adornedElement, InkBoardSettings state)
            : this(adornedElement, CreateDrawingAttributes(state))
        {
        }

        [Obsolete("这个属性耦合 NorvavanNet 业务，考虑删除", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsLocalInk { get; set; } = true;

        internal StrokePointCollection StrokePointDetailsList { get; } = new StrokePointCollection();

        protected DynamicInk(UIElement adornedElement, DrawingAttributes drawingAttributes)
            : base(adornedElement)
        {
            CreatedTime = DateTime.Now;
            Points = new StylusPointCollection();
            _visualCollection = new VisualCollection(this);
            DrawingAttributes = drawingAttributes;
            // Brush and pen are frozen and cannot change afterwards, so a different color or width
            // needs a new DynamicInk.
            Brush brush = new SolidColorBrush(DrawingAttributes.Color);
            brush.Freeze();
            DrawingPen = new Pen(brush, DrawingAttributes.Width)
            {
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            DrawingPen.Freeze();
        }

        /// <summary>
        /// Hook for derived types. isLastPoint is true only for the final point of an AppendPoints
        /// batch, and always true from AppendInkPoint.
        /// </summary>
        protected virtual void OnAppendPoint(StylusPoint point, bool isLastPoint)
        {
        }

        protected void AddVisual(Visual visual)
        {
            _visualCollection.Add(visual);
        }

        protected void RemoveVisual(Visual visual)
        {
            // A visual this collection does not hold is ignored, so removing a foreign or already
            // removed visual does nothing.
            if (_visualCollection.Contains(visual))
            {
                _visualCollection.Remove(visual);
            }
        }

        protected void ClearVisual()
        {
            _visualCollection.Clear();
        }

        [Obsolete("这个值没地方使用，请不要设置", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected Pen DrawingPen { get; set; }
        protected StylusPointCollection Points { get; }
        public DateTime CreatedTime { get; private set; }
        /// <summary>
        /// 墨水的绘制属性
        /// </summary>
        public DrawingAttributes DrawingAttributes { get; }

        public virtual StylusPointCollection GetPoints()
        {
            return Points;
        }

        /// <summary>
        /// Each point is rebuilt from X, Y and pressure only before it is handed on, so derived
        /// types never see extra properties such as contact width. An empty array calls nothing.
        /// </summary>
        public void AppendPoints(StylusPoint[] points)
        {
            //为了保证动态墨水当前的效果与静态墨水的最终效果一致，需要保证压感的计算方式一致。
            for (var index = 0; index < points.Length; index++)
            {
                var p = points[index];
                // The point is recorded before it is rebuilt, so the detail list keeps every
                // property the device reported.
                CollectStrokePointDetails(p);

                //frameworkpoint保存的为面积
                OnAppendPoint(new StylusPoint(p.X, p.Y, p.PressureFactor), index == points.Length - 1);
            }
        }

        public void AppendInkPoint(StylusPoint point)
        {
            CollectStrokePointDetails(point);
            OnAppendPoint(point, true);
        }

        public bool IsBezierInterpolationEnabled { get; set; }

        public string? DeviceId { get; set; }

        /// <summary>
        /// 墨水ID
        /// </summary>        
        public string? InkId { get; set; }

        public Ink? Ink { get; set; }


        [Obsolete("这个属性耦合 NorvavanNet 业务，考虑删除", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string? ClientID { get; set; }

        internal bool NeedCollectStrokeDetails { get; set; }

        private void CollectStrokePointDetails(StylusPoint point)
        {
            // The flag defaults to false, so the list stays empty unless a caller turns collection
            // on.
            if (NeedCollectStrokeDetails)
            {
                StrokePointDetailsList.Add(point);
            }
        }

        /// <summary>
        /// Measure and arrange both return the current RenderSize, so child visuals never change
        /// this adorner's layout size.
        /// </summary>
        protected sealed override Size ArrangeOverride(Size finalSize)
        {
            return RenderSize;
        }

        protected sealed override Size MeasureOverride(Size availableSize)
        {
            return RenderSize;
        }

        protected sealed override Visual GetVisualChild(int index)
        {
            return _visualCollection[index];
        }

        protected sealed override int VisualChildrenCount => _visualCollection.Count;

        /// <summary>
        /// 是否开启点优化
        /// <br>修改可解决某些情况下涂鸦数据点少的问题</br>
        /// <br>原则上不可关闭</br>
        /// </summary>
        public bool IsPostOptimizationEnabled { get; set; }

        /// <summary>
        /// Width and height both equal thickness times scale, giving a round tip; for example,
        /// thickness 4 at scale 1.5 gives 6 by 6.
        /// </summary>
        protected static DrawingAttributes CreateDrawingAttributes(InkBoardSettings state)
        {
            return new DrawingAttributes
            {
                Color = state.InkColor,
                Width = state.InkThickness * state.InkScale,
                Height = state.InkThickness * state.InkScale
            };
        }

        public abstract Element AsStatic();
    }
}
