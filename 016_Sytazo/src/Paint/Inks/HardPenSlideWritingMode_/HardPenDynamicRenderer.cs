/*
 * Before the base renderer handles a stylus down, move or up, and only when the ink goes into the
 * board, the incoming points are rewritten in place: first through TransformFromBoard, then
 * through its inverse. Because the collection is changed in place, the base handler and any other
 * holder of the same collection see the rewritten coordinates. TransformFromBoard is set from
 * outside, by the writing mode whenever the board's content scale or offset changes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Media;

namespace Sytazo.Paint.Inks.HardPenSlideWritingMode_
{
    /// <inheritdoc />
    [Obsolete("这个类还没实现完成，暂时放在这里")]
    public class HardPenDynamicRenderer : DynamicRenderer
    {
        /// <inheritdoc />
        /// <param name="isInkInBoard">如果是 true，则墨迹渲染在画板内，否则渲染在幻灯片内</param>
        public HardPenDynamicRenderer(InkCanvas inkCanvas, bool isInkInBoard) : base(inkCanvas)
        {
            IsInkInBoard = isInkInBoard;
        }

        #region IsInkInBoard

        public bool IsInkInBoard { get; }

        #endregion

        #region TransformFromBoard

        /// <summary>
        /// 将输入点转换为幻灯片的变换矩阵
        /// </summary>
        public Matrix TransformFromBoard { get; set; }

        #endregion

        protected override void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            // Slide-bound ink reaches the base handler untouched; OnMove and OnUp repeat the same
            // check.
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }
            base.OnDown(stylusPointCollectionInfo);
        }

        protected override void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }
            base.OnMove(stylusPointCollectionInfo);
        }

        protected override void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            if (IsInkInBoard)
            {
                CollectPoints(stylusPointCollectionInfo.StylusPlugInCollection);
            }
            base.OnUp(stylusPointCollectionInfo);
        }

        private void CollectPoints(StylusPointCollection stylusPlugInCollection)
        {
            // stylusPlugInCollection 是引用，注意影响
            var board = stylusPlugInCollection;
            // With an offset of (100, 50) and a scale of 2 set by the writing mode, a point at
            // (300, 150) becomes (100, 50) here.
            TransformPoints(board, TransformFromBoard);

            var transformFromIcsSlide = TransformFromBoard;
            transformFromIcsSlide.Invert();
            // slide and board name the same collection, so the inverse is applied on top of the
            // points already moved by TransformFromBoard.
            var slide = board;
            TransformPoints(slide, transformFromIcsSlide);
        }

        private void TransformPoints(StylusPointCollection points, Matrix matrix)
        {
            // Only X and Y are replaced and every other value of the point is kept. The changed
            // point is stored back at its index so that the change lands in the collection.
            for (int i = 0; i < points.Count; ++i)
            {
                var point = points[i];
                var oldPoint = point.ToPoint();
                var transformedPoint = matrix.Transform(oldPoint);
                point.X = transformedPoint.X;
                point.Y = transformedPoint.Y;
                points[i] = point;
            }
        }
    }
}
