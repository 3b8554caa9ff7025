/*
 * Draws brush ink live while the pen is down. Each input point takes its pressure from the shared
 * PressureFactor average and is collected; from the second point on, each is fed to a
 * BrushStrokeOptimizer. Only the piece the optimizer just appended is turned into geometry and
 * added as its own DrawingVisual, so the stroke builds up in pieces. OnDown starts a fresh point
 * list, OnMove drops one point in five, and OnUp clears the optimizer so the next stroke starts a
 * new one.
 */
#region Using

using System;
using System.Linq;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace Sytazo.Paint.Inks.BrushPen_
{
    /// <summary>
    ///     EN3的软笔，仍没有完全实现。
    /// </summary>
    [Obsolete("En3的软笔，没有完全实现")]
    internal class BrushStrokePenDynamicRenderer : DynamicRenderer
    {
        /// <summary>
        /// Move counter that is not reset in OnDown, so the skipping rhythm carries over between
        /// strokes.
        /// </summary>
        int _n;

        #region Ctor

        public BrushStrokePenDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        #endregion

        #region Private Properties

        protected StylusPointCollection InkPoints { get; private set; }

        #endregion

        #region Protected Methods

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            InkPoints = new StylusPointCollection(stylusPointCollectionInfo.StylusPlugInCollection.Description);

            foreach (var stylusPointCollectionInfoStylusPlugInCollection in stylusPointCollectionInfo
                .StylusPlugInCollection)
            {
                OnAppendInkPoint(stylusPointCollectionInfoStylusPlugInCollection,
                    stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush,
                    stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
            }
        }

        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            foreach (var stylusPointCollectionInfoStylusPlugInCollection in stylusPointCollectionInfo
                .StylusPlugInCollection)
            {
                // Every fifth moved point is dropped: counts 1 to 4 are appended, and count 5
                // resets to 0 and skips the point.
                _n++;
                if (_n == 5)
                {
                    _n = 0;
                }
                else
                {
                    OnAppendInkPoint(stylusPointCollectionInfoStylusPlugInCollection,
                        stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush,
                        stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
                }
            }
        }

        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            foreach (var stylusPointCollectionInfoStylusPlugInCollection in stylusPointCollectionInfo
                .StylusPlugInCollection)
            {
                OnAppendInkPoint(stylusPointCollectionInfoStylusPlugInCollection,
                    stylusPointCollectionInfo.StrokeInfo.FillSolidColorBrush,
                    stylusPointCollectionInfo.StrokeInfo.DrawingAttributes);
            }

            // Clearing the optimizer makes the second point of the next stroke build a new one.
            Optimizer = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     画笔优化器。
        /// </summary>
        public BrushStrokeOptimizer Optimizer { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        ///     触摸笔插入输入的点，并将其优化。
        /// </summary>
        /// <param name="point"></param>
        /// <param name="strokeInfoFillSolidColorBrush"></param>
        /// <param name="strokeInfoDrawingAttributes"></param>
        protected void OnAppendInkPoint(StylusPoint point, SolidColorBrush strokeInfoFillSolidColorBrush,
            DrawingAttributes strokeInfoDrawingAttributes)
        {
            // point is a copy, so replacing its pressure with the recent average affects only what
            // is stored here and passed on.
            point.PressureFactor = PressureFactor.Current;

            InkPoints.Add(point);
            // A stroke needs two points; the second point builds the optimizer from every
            // collected point, and only later points are drawn.
            if (InkPoints.Count < 2)
            {
                return;
            }
            if (Optimizer == null)
            {
                var stroke = new Stroke(new StylusPointCollection(InkPoints))
                {
                    DrawingAttributes = strokeInfoDrawingAttributes,
                };
                Optimizer = new BrushStrokeOptimizer(stroke);
            }
            else
            {
                var drawingVisual = new DrawingVisual();
                var dc = drawingVisual.RenderOpen();

                var pointCountBeforeAdd = Optimizer.Stroke.StylusPoints.Count;

                Optimizer.Add(new StylusPoint(point.X, point.Y, point.PressureFactor));

                // Starting one before the old count joins the new piece to the previous point and
                // takes in everything Add appended, including any reshaped head points.
                var onceStroke = new Stroke(
                    new StylusPointCollection(
                        Optimizer.Stroke.StylusPoints.Skip(pointCountBeforeAdd - 1)),
                    Optimizer.Stroke.DrawingAttributes);

                var geometry = onceStroke.GetGeometry();

                dc.DrawGeometry(strokeInfoFillSolidColorBrush, null, geometry);
                dc.Close();

                AddVisual(drawingVisual);
            }
        }

        private void AddVisual(DrawingVisual visual)
        {
            InkCanvas.InkFromTouchContainerVisual.Children.Add(visual);
        }

        #endregion
    }
}
