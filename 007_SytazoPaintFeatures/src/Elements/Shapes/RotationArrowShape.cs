/*
 * Draws a curved ribbon arrow as two filled bands whose arcs all use radii Size.Width and
 * _radiusY: a back band, later shaded by DarkBrush, and a front band that ends in an arrowhead.
 * RefreshOwnPoints derives the radii and the ten outline points from Size and the two adjust
 * ratios _scaleX and _scaleY. It must run before RedrawGeometry or ClearAndSetControlPoints,
 * because both index _allPoints. Dragging handle 3 changes the band thickness and handle 6 moves
 * the arrowhead along the arc; both paths, like mirroring, recompute points, then handles, then
 * geometry, in that order. The two ratios are what is saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework.Helpers;
using Sytazo.Storage.Standard;
using Brush = System.Windows.Media.Brush;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Windows.Media;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 弧形箭头
    /// </summary>
    internal class RotationArrowShape : ShapeBase
    {
        /// <summary>
        /// 暗部几何
        /// </summary>
        private StreamGeometry _darkGeometry;

        /// <summary>
        /// 明部几何
        /// </summary>
        private StreamGeometry _lightGeometry;

        /// <summary>
        /// 箭头结束端在宽上的缩放比例
        /// </summary>
        private const double ArrowEndScaleX = 0.8;

        /// <summary>
        /// 箭头箭头在高上的缩放比例
        /// </summary>
        private const double ArrowHeightScaleY = 0.49166666666666664;

        /// <summary>
        /// 暗部颜色
        /// </summary>
        private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#32000000");

        // 箭头起点在宽上缩放比例，默认设置为0.25
        private double _scaleX = 0.25;

        // 箭头起点在高上缩放比例，默认设置为0.16666666666666666
        private double _scaleY = 1 / 6d;

        /// <summary>
        /// 各个点坐标
        /// </summary>
        private List<Point> _allPoints;

        /// <summary>
        /// 椭圆上下半径
        /// </summary>
        private double _radiusY;

        /// <summary>
        /// 椭圆左右半径
        /// </summary>
        private double _a;

        /// <summary>
        /// 椭圆左右外轮廓半径
        /// </summary>
        private double _b;

        /// <summary>
        /// Only KeyPoints is seeded here; _radiusY and _allPoints stay unset until RefreshOwnPoints
        /// runs, so nothing that indexes _allPoints can be called first.
        /// </summary>
        public RotationArrowShape()
        {
            KeyPoints = new PointCollection()
            {
                new Point(0, 0),
                new Point(120, 0),
                new Point(0, 120)
            };
        }

        /// <summary>
        /// 重绘几何图形
        /// </summary>
        public override void RedrawGeometry()
        {
            // Every arc below uses radii Size.Width and _radiusY, the same curve GetAllPoints
            // places its points on, so the arcs pass through those points.
            double width = Size.Width;
            _darkGeometry = new StreamGeometry();
            Size size = new Size(width, _radiusY);

            using (StreamGeometryContext darkContext = _darkGeometry.Open())
            {
                // Back band: outer arc from the arrow's start (point 0) round the left end (point
                // 1) to point 2, halfway down the band at the left, then back along the inner edge
                // to point 9, which sits _scaleY * MinValue below point 0; closing the figure
                // joins 9 to 0.
                darkContext.BeginFigure(_allPoints[0], true, true);
                // Mirroring reflects every X, so each sweep direction is swapped with IsMirror to
                // keep the arcs curving the same way.
                darkContext.ArcTo(_allPoints[1], size, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
                darkContext.ArcTo(_allPoints[2], size, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
                darkContext.ArcTo(_allPoints[9], size, 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin);
            }

            _lightGeometry = new StreamGeometry();

            using (StreamGeometryContext lightContext = _lightGeometry.Open())
            {
                // Front band: from point 1 along the outer arc to the arrowhead base (3), up to
                // the arrowhead's upper corner (4), the tip (5), the lower corner (6), back to the
                // band's inner edge (7), then along the inner arc to point 8, which closing joins
                // to 1.
                lightContext.BeginFigure(_allPoints[1], true, true);
                lightContext.ArcTo(_allPoints[3], size, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
                lightContext.LineTo(_allPoints[4], true, IsSmoothJoin);
                lightContext.LineTo(_allPoints[5], true, IsSmoothJoin);
                lightContext.LineTo(_allPoints[6], true, IsSmoothJoin);
                lightContext.LineTo(_allPoints[7], true, IsSmoothJoin);
                lightContext.ArcTo(_allPoints[8], size, 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, true);
            }

            // Xor keeps only area covered by exactly one band, so the overlap of the two bands
            // drops out of BaseGeometry; OnRender still paints the bands separately.
            BaseGeometry = Geometry.Combine(_darkGeometry, _lightGeometry, GeometryCombineMode.Xor, null);
            InvalidateVisual();
        }

        /// <summary>
        /// 清空控制点并添加新的控制点
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // Handle keys equal the point indices, which is how DrawPreviewGeometry tells the
            // thickness handle (arrowhead base on the outer arc) from the position handle
            // (arrowhead's lower corner).
            ControlPoints.Clear();
            ControlPoints.Add(3, _allPoints[3]);
            ControlPoints.Add(6, _allPoints[6]);
        }

        /// <summary>
        /// 更新自身坐标
        /// </summary>
        /// <param name="offsetx"></param>
        /// <param name="offsety"></param>
        protected override void RefreshOwnPoints(double offsetx, double offsety)
        {
            // Height minus half the arrowhead height and half the band thickness, halved into a
            // vertical radius: with Height 120, MinValue 120 and the default _scaleY, (120 - 29.5
            // - 10) / 2 = 40.25.
            _radiusY = (Size.Height - ArrowHeightScaleY * MinValue / 2 - _scaleY * MinValue / 2) / 2.0;
            // _a is the larger and _b the smaller of Size.Width and _radiusY; the curve helpers
            // pick their formula from the same comparison. The offsets are not read; every point
            // is computed from Size.
            _a = Size.Width > _radiusY ? Size.Width : _radiusY;
            _b = Size.Width > _radiusY ? _radiusY : Size.Width;
            _allPoints = GetAllPoints();
        }

        /// <summary>
        /// 拖拽过程中绘制预览几何图形
        /// </summary>
        /// <param name="index"></param>
        /// <param name="point"></param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Thickness handle. Points 4 and 6 are centred on the band's mid line, so their mean
            // is that line and the dragged Y becomes the new top edge, thickness = 2 * (mid - Y).
            // Clamping Y at point 4 caps _scaleY at ArrowHeightScaleY; the 0.5 gap below the mid
            // line keeps thickness at least 1, so _scaleY is at least 1 / MinValue.
            if (index == 3)
            {
                double minHeight = _allPoints[4].Y;
                double maxHeigth = (_allPoints[4].Y + _allPoints[6].Y) / 2d - 0.5;
                double height = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, minHeight, maxHeigth);
                _scaleY = (_allPoints[6].Y + _allPoints[4].Y - 2 * height) / MinValue;
            }

            // Position handle: the arrowhead base X is Size.Width * (1 - _scaleX), or Size.Width *
            // _scaleX when mirrored, so solving for _scaleX with this clamp keeps it in [0, 2/3].
            // Example: width 120, unmirrored drag to X 90 gives 0.25.
            if (index == 6)
            {
                double minWidth = IsMirror ? 0 : Size.Width / 3d;
                double maxWidth = IsMirror ? Size.Width * 2 / 3d : Size.Width;
                double width = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minWidth, maxWidth);
                _scaleX = IsMirror ? width / Size.Width : 1 - width / Size.Width;
            }
            
            // _radiusY depends on _scaleY, so points are recomputed before the handles and
            // geometry that read them.
            RefreshOwnPoints(0, 0);

            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        /// <summary>
        /// 获取调整信息
        /// </summary>
        /// <returns></returns>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // Both ratios go into one entry with Id "1"; SetGeometrySaveInfo reads it back by
            // position, not by Id.
            PresetGeometry geometry = new PresetGeometry();
            geometry.GeometryType = ShapeType.ToString();
            geometry.Adjusts = new List<AdjustSaveInfo>(1)
            {
                new AdjustSaveInfo
                {
                    Id = "1",
                    ScaleX = _scaleX,
                    ScaleY = _scaleY
                }
            };

            return geometry;
        }

        /// <summary>
        /// 设置调整信息
        /// </summary>
        /// <param name="saveInfo"></param>
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // A null Geometry or Adjusts, or an empty list, leaves the current ratios in place;
            // only the first entry is read, and points and geometry are not rebuilt here.
            var adjust = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry)?.Adjusts;
            if (adjust == null)
            {
                return;
            }

            if (adjust.Count > 0)
            {
                _scaleX = adjust[0].ScaleX;
                _scaleY = adjust[0].ScaleY;
            }
        }

        /// <summary>
        /// 重写基类form绘图
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Both bands are painted with Fill, then the back band again with DarkBrush on top so
            // it reads as the shaded side; when Fill counts as no colour the overlay is
            // Transparent instead.
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, _darkGeometry);
            drawingContext.DrawGeometry(Fill, DefaultPen, _lightGeometry);

            Brush brush = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
            drawingContext.DrawGeometry(brush, DefaultPen, _darkGeometry);
        }
        
        /// <summary>
        /// 镜像图元形状
        /// </summary>
        public override void SetSymmetry()
        {
            // Toggling IsMirror then rebuilding reflects every point about the vertical centre
            // line; the ratios stay as they are because each mirrored formula reads them from the
            // other side.
            IsMirror = !IsMirror;
            RefreshOwnPoints(0, 0);
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        /// <summary>
        /// 获取椭圆上所有点坐标
        /// </summary>
        private List<Point> GetAllPoints()
        {
            // x is where the band's mid line meets the curve at the left, y the lower-half curve Y
            // at the arrowhead base, y2 the same at 80% of the width; point 0 uses 2 * _radiusY -
            // y2, the upper-half reflection.
            double x = GetInteractionPointX();
            double y = GetYByX(Size.Width - Size.Width * _scaleX);
            double y2 = GetYByX(Size.Width * ArrowEndScaleX);

            List<Point> pointList = new List<Point>
            {
                // 箭头开始端
                new Point(Size.Width * ArrowEndScaleX, y2 - (y2 - _radiusY) * 2),
                
                // 右上角端点
                new Point(0, _radiusY),

                // 交互点
                new Point(x, _radiusY + _scaleY * MinValue / 2),

                // 大弧线箭头右端
                new Point(Size.Width - Size.Width * _scaleX, y),

                // 小弧线箭头右端（大弧线箭头上端）
                new Point(Size.Width - Size.Width * _scaleX, y - (ArrowHeightScaleY - _scaleY) * MinValue / 2),

                // 大弧线箭头左外端
                new Point(Size.Width, Size.Height - ArrowHeightScaleY * MinValue / 2),

                // 大弧线左上端
                new Point(Size.Width - Size.Width * _scaleX, y + _scaleY * MinValue + (ArrowHeightScaleY - _scaleY) * MinValue / 2),
                
                // 大弧线左下端
                new Point(Size.Width - Size.Width * _scaleX, y + _scaleY * MinValue),

                // 左下角端点
                new Point(0, _radiusY + _scaleY * MinValue),

                // 箭头结束端
                new Point(Size.Width * ArrowEndScaleX, (y2 - (y2 - _radiusY) * 2) + _scaleY * MinValue)
            };

            // Both names refer to one list, mirrored in place; each entry is replaced from its own
            // old value only, so X becomes Size.Width - X regardless of order.
            List<Point> mirrorPointList = pointList;

            if (IsMirror)
            {
                for (int i = 0; i < mirrorPointList.Count; i++)
                {
                    mirrorPointList[i] = new Point(Size.Width - pointList[i].X, pointList[i].Y);
                }
            }
            
            return mirrorPointList;
        }

        /// <summary>
        /// 通过画圆的中心点获取弧形箭头起始点的x坐标
        /// </summary>
        private double GetInteractionPointX()
        {
            // In the wide case this solves the curve for the row _scaleY * MinValue / 2 below its
            // centre: Size.Width * (1 - cos(asin(d / _radiusY))). With d 10, _radiusY 40.25 and
            // width 120 the result is about 3.8.
            double angle = Size.Width > _radiusY ? Math.Asin(-_scaleY * MinValue / 2 / _b) : (Math.Asin(-_scaleY * MinValue / 2 / _b) + Math.PI / 2);
            return (Size.Width > _radiusY ? (-Math.Cos(angle) * _a + _a) : -Math.Sin(angle) * _b + _b);
        }

        /// <summary>
        /// 求得弧形箭头结束位置的Y坐标
        /// </summary>
        private double GetYByX(double x)
        {
            // In the wide case the curve has centre (Size.Width, _radiusY) and radii Size.Width
            // and _radiusY, and Y = _radiusY * (1 + sin(acos((X - Size.Width) / Size.Width))).
            // Width 120, _radiusY 40.25 and X 90 give sin 0.968 and Y about 79.2. The other branch
            // swaps the roles of _a and _b.
            double angle = Size.Width > _radiusY ? Math.Acos((x - Size.Width) / _a) : Math.Acos((x - Size.Width) / _a) + Math.PI / 2;
            return Size.Width < _radiusY ? (-Math.Cos(angle) * _a + _a) : (Math.Sin(angle) * _b + _b);
        }
    }
}
