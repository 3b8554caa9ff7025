/*
 * Draws a bubble shape: the outline from ShapeFromStream plus two ellipses leading to a tail
 * point. The tail point is the single handle at (W*_scaleX, H*_scaleY). The small ellipse is
 * centred on that point, and the large one sits halfway between it and a point from
 * GetLineAndEllipseInteractionPoint. RedrawGeometry rebuilds the base outline, then the handle,
 * then both ellipses, so the ellipses follow the current size and handle. Both scales are saved to
 * and loaded from one PresetGeometry adjust.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class BubbleShape : ShapeFromStream
    {
        /// <summary>
        /// Ellipse radii as fractions of width and height. With W = 148 and H = 212, the small
        /// ellipse has radii 7 by 9 and the large one 11.5 by 15.
        /// </summary>
        private const double SmallEllipseSizeScaleX = 7 / 148.0;
        private const double SmallEllipseSizeScaleY = 9 / 212.0;
        private const double BigEllipseSizeScaleX = 11.5 / 148.0;
        private const double BigEllipseSizeScaleY = 15 / 212.0;

        private Geometry _geometry1;
        private Geometry _geometry2;


        private double _scaleX = 0.1;
        /// <summary>
        /// The default tail y is greater than 1, so the handle starts below the bottom edge of the
        /// bounds.
        /// </summary>
        private double _scaleY = 1.330188679245283;

        public BubbleShape() : base(ShapeType.Bubble)
        {
        }

        protected override void ClearAndSetControlPoints()
        {
            // 考虑到图形会实时变化，每次绘制之前都需要清空控制点数组
            ControlPoints.Clear();
            ControlPoints.Add(0, new Point(Size.Width * _scaleX, Size.Height * _scaleY));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // There is no clamping, so the handle can be dragged anywhere, including outside the
            // bounds.
            _scaleX = point.X / Size.Width;
            _scaleY = point.Y / Size.Height;
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override void RedrawGeometry()
        {
            // The base outline comes first; the ellipses below are sized from Size and placed from
            // ControlPoints[0].
            base.RedrawGeometry();
            ClearAndSetControlPoints();
            _geometry1 = new EllipseGeometry(ControlPoints[0], SmallEllipseSizeScaleX * Size.Width,
                SmallEllipseSizeScaleY * Size.Height);
            var ellipseCenter = GetBigEllipseCenterPoint();
            _geometry2 = new EllipseGeometry(ellipseCenter, BigEllipseSizeScaleX * Size.Width,
                BigEllipseSizeScaleY * Size.Height);

            BaseGeometry = Geometries[0];
            // Size is reset to the bounds of the base outline alone, without the ellipses.
            Size = BaseGeometry.Bounds.Size;
            InvalidateVisual();
        }

        public override string GetShapePath()
        {
            // The invariant culture keeps '.' as the decimal separator in all three path strings.
            return BaseGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   _geometry1.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture) +
                   _geometry2.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            // All three pieces use the same fill and pen. The ellipses are drawn after the
            // outline, so they sit on top of it.
            drawingContext.DrawGeometry(Fill, DefaultPen, Geometries[0]);
            drawingContext.DrawGeometry(Fill, DefaultPen, _geometry1);
            drawingContext.DrawGeometry(Fill, DefaultPen, _geometry2);
        }

        #region 重写基类方法

        public override Geometry GetBaseGeometry()
        {
            // GetCombinedGeometry merges the outline and both ellipses into one geometry.
            return ShapeElementHelper.GetCombinedGeometry(new List<Geometry>
            {
                _geometry1, _geometry2, Geometries[0]
            });
        }

        public override void SetSymmetry()
        {
            base.SetSymmetry();
            // Mirrors the tail horizontally, so 0.1 becomes 0.9.
            _scaleX = 1 - _scaleX;
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        #endregion

        #region 保存与读取

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry()
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(1)
                {
                    new AdjustSaveInfo
                    {
                        // A single adjust holding both tail fractions.
                        Id = "0",
                        ScaleX = _scaleX,
                        ScaleY = _scaleY
                    }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var adjusts = ((PresetGeometry) saveInfo.Geometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // Reads the first adjust by position. An empty or missing list keeps the current
            // values.
            if (adjusts.Count > 0)
            {
                _scaleX = adjusts[0].ScaleX;
                _scaleY = adjusts[0].ScaleY;
            }
        }

        #endregion

        private Point GetBigEllipseCenterPoint()
        {
            // The large ellipse's centre is the midpoint between the handle and the helper's
            // point. That point is computed for the ellipse centred at (W/2, H/2) with radii W/2
            // and H/2.
            var pointB = ShapeElementHelper.GetLineAndEllipseInteractionPoint(ControlPoints[0],
                new Point(Size.Width / 2, Size.Height / 2), new Size(Size.Width / 2, Size.Height / 2));
            return new Point((ControlPoints[0].X + pointB.X) / 2, (ControlPoints[0].Y + pointB.Y) / 2);
        }
    }
}
