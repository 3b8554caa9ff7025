/*
 * Rewrites each stylus point batch in place on down, move and up, before the base renderer draws
 * it. The points go through TransformFromBoard, and each stored point can have its pressure
 * flattened. This differs from HardPenBoardDynamicRenderer, which also runs the points back
 * through the inverse matrix.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    public class HardPenInputFromBoardDynamicRenderer : DynamicRenderer
    {
        public HardPenInputFromBoardDynamicRenderer(InkCanvas inkCanvas) : base(inkCanvas)
        {
        }

        /// <summary>
        /// Starts as the default Matrix, which in WPF is identity, until a caller assigns it.
        /// </summary>
        public Matrix TransformFromBoard { get; set; }

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            // The transform runs first, so the base renderer sees the mapped coordinates.
            base.OnDown(stylusPointCollectionInfo);
        }
        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnMove(stylusPointCollectionInfo);
        }
        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            base.OnUp(stylusPointCollectionInfo);
        }

        /// <summary>
        /// 实际上硬笔的时候，不支持重复采点，并且会增加采点的时间
        /// 但是，由于在画板进行绘制的时候，实际上绘制的就是板 本身的点，所以不存在不支持的情况
        /// </summary>
        private void CollectPoints(StylusPointCollection stylusPlugInCollection)
        {
            var points = stylusPlugInCollection;
            TransformPoints(points, TransformFromBoard);
        }

        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            for (var i = 0; i < points.Count; i++) {
                var point = points[i];
                var transformedPoint = point.ToPoint();
                transformedPoint = matrix.Transform(transformedPoint);
                point.X = transformedPoint.X;
                point.Y = transformedPoint.Y;

                // With pressure ignored, every point gets the same fixed factor, so pressure no
                // longer changes the width.
                if (InkBoardSettings.IgnorePressure) {
                    point.PressureFactor = 0.5f;
                }

                // StylusPoint is a struct, so the edited copy must be stored back at index i or
                // the change is lost.
                points[i] = point;
            }
        }
    }
}
