/*
 * Draws a ribbon banner as five stream geometries: a full outline, two end tails shaded over the
 * fill, and two fold pieces shaded more darkly. Three adjust values drive the whole shape:
 * _scaleX[0] sets how far each tail reaches in, _scaleX[1] sets how deep the tail notch cuts, and
 * _scaleY sets the fold height as a fraction of the shape height. DrawPreviewGeometry clamps a
 * dragged handle into one of these values. It then refreshes the handles and the text box layout,
 * and calls RedrawGeometry, which rebuilds the 26-point list that every geometry builder indexes
 * into. The same values are written to PresetGeometry adjusts and read back from them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Thickness = System.Windows.Thickness;
using Sytazo.Windows.Media;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class BannerShape : ShapeBase
    {
        /// <summary>
        /// Shading overlays: DarkBrush covers the two end tails and DarkerBrush the two fold
        /// pieces. OnRender swaps both for Transparent when the fill has no color.
        /// </summary>
        private static SolidColorBrush DarkBrush => BrushCreator.GetOrCreate("#4B000000");
        private static SolidColorBrush DarkerBrush => BrushCreator.GetOrCreate("#64000000");

        /// <summary>
        /// Width of one fold piece. A fold runs from x = W*(1 - _scaleX[0] - 4/15) to x = W*(1 -
        /// _scaleX[0]), and this value also feeds the upper clamp of handle 0.
        /// </summary>
        private const double DarkWidthScale = 4 / 15.0; // 深色区域宽度占整体宽度的比例
        private const double CurveRadiusScale = 1 / 30.0; // 卷曲区域的半径为宽度的1/30
        private const double MaxScaleY = 0.4; // 整体高度比例最大值为0.4
        /// <summary>
        /// Vertical arc radius as a fraction of the fold height h = _scaleY*H. It also places p1
        /// and p7 a quarter of h from their edges.
        /// </summary>
        private const double RadiusYScale = 0.25;

        /// <summary>
        /// Index 0 is the tail reach, used by the control points, the text width and most vertices.
        /// Index 1 is the notch depth: it places only p4 and gives handle 0 its lower clamp.
        /// </summary>
        private readonly double[] _scaleX = {0.2, 0.1}; // 横向上，banner左右两端所占宽度的比例 // 有滑动控制点时使用
        /// <summary>
        /// Filled by GetAllPoints inside RedrawGeometry. All five Get...Geometry methods index into
        /// it, so it must be rebuilt before any of them run.
        /// </summary>
        private List<Point> _allPoints; // 缓存所有顶点坐标
        private double _scaleY = 0.2; // 纵向上，banner整体高度占行高的比例。// 有滑动控制点时使用

        /// <summary>
        /// All five are built together in RedrawGeometry and read by OnRender and GetShapePath. The
        /// center one is the whole outline and also becomes BaseGeometry.
        /// </summary>
        private Geometry _bannerCenterGeometry;
        private Geometry _bannerLeftGeometry;
        private Geometry _bannerRightGeometry;
        private Geometry _bannerDarkLeftGeometry;
        private Geometry _bannerDarkRightGeometry;
        public BannerShape()
        {
            // The three default key points span 150 by 88.
            KeyPoints = new PointCollection(3)
            {
                new Point(0, 0), new Point(150, 0), new Point(0, 88)
            }; // 默认大小。
        }

        /// <summary>
        /// 更新文本框的位置大小信息
        /// </summary>
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text box sits between the two tails and above the bottom folds. With W = 150, H
            // = 88 and the defaults, Width = 150*(1 - 0.4) = 90 and the bottom margin is 0.2*88 =
            // 17.6.
            return new TextEditorLocationInfoSetResult
            {
                Width = size.Width * (1 - _scaleX[0] * 2),
                Margin = new Thickness(0, 0, 0, _scaleY * size.Height),
                ContainerMargin = new Thickness(0, 0, 0, 0)
            };
        }

        /// <summary>
        /// 清除并设置控制点的位置
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            // 考虑到图形会实时变化，每次绘制之前都需要清空控制点数组
            ControlPoints.Clear();
            // Handle 0 sits on the bottom edge at the tail reach and is dragged horizontally.
            // Handle 1 shares its x at the fold height and is dragged vertically.
            ControlPoints.Add(0, new Point(Size.Width * _scaleX[0], Size.Height));
            ControlPoints.Add(1, new Point(Size.Width * _scaleX[0], Size.Height * _scaleY));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            const int minHeight = 0;
            // Handle 1 keeps its y between 0 and 0.4*H.
            var maxHeight = MaxScaleY * Size.Height;

            switch (index)
            {
                case 0:
                {
                    // 此控制点在横坐标方向不允许一直超出（相当于极限情况下，中间不存在）
                    const int limitRatio = 2;
                    // With W = 150 the reach is clamped between 0.1*150 = 15 (the notch depth) and
                    // 150*(4/15 + 0.2)/2 = 35. At the upper limit, reach plus fold width equals
                    // W/2, so the two sides meet exactly at the middle.
                    var minWidth = _scaleX[1] * Size.Width;
                    var maxWidth = Size.Width * (DarkWidthScale + 0.2) / limitRatio;
                    var width = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, minWidth, maxWidth); // 保存调整控制点的坐标值，确保控制点是在包围框范围之内
                    // The reach is stored as a fraction of the width, so every vertex scales with
                    // Size on the next redraw.
                    _scaleX[0] = width / Size.Width;
                }
                    break;
                case 1:
                {
                    var height =
                        ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, minHeight, maxHeight); // 保存调整控制点的坐标值，确保控制点是在包围框范围之内
                    _scaleY = height / Size.Height;
                }
                    break;
                // An unknown handle index changes nothing and skips the rebuild.
                default:
                    return;
            }

            // The handles and the text layout are refreshed from the new scales before the
            // geometry is rebuilt from them.
            ClearAndSetControlPoints();
            SetTextLocationInfo();
            RedrawGeometry();
        }

        public override void RedrawGeometry()
        {
            // Vertices come first because every builder below reads _allPoints.
            _allPoints = GetAllPoints();
            _bannerCenterGeometry = GetCenterGeometry();
            _bannerLeftGeometry = GetLeftGeometry();
            _bannerRightGeometry = GetRightGeometry();
            _bannerDarkLeftGeometry = GetDarkLeftGeometry();
            _bannerDarkRightGeometry = GetDarkRightGeometry();
            // Only the full outline becomes BaseGeometry; the tails and folds live only in the
            // private fields.
            BaseGeometry = _bannerCenterGeometry;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            // The outline is drawn first, so the shaded tails and folds paint on top of it.
            drawingContext.DrawGeometry(Fill, DefaultPen, _bannerCenterGeometry);
            // Fill?.ToString() passes null when Fill is null. Either way, IsNoColor decides
            // whether the overlays are hidden.
            var brush = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkBrush;
            var brushDarker = ColorHelper.IsNoColor(Fill?.ToString()) ? Brushes.Transparent : DarkerBrush;
            drawingContext.DrawGeometry(brush, DefaultPen, _bannerLeftGeometry);
            drawingContext.DrawGeometry(brush, DefaultPen, _bannerRightGeometry);
            drawingContext.DrawGeometry(brushDarker, DefaultPen, _bannerDarkLeftGeometry);
            drawingContext.DrawGeometry(brushDarker, DefaultPen, _bannerDarkRightGeometry);
        }

        public override string GetShapePath()
        {
            // Joins five outlined path strings, each formatted with the invariant culture so
            // numbers use '.' regardless of locale. This relies on RedrawGeometry having already
            // set all five fields.
            return _bannerCenterGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _bannerLeftGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _bannerRightGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _bannerDarkLeftGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) +
                   _bannerDarkRightGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture);
        }

        #region 保存与读取

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry()
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>()
                {
                    new AdjustSaveInfo
                    {
                        // Adjust 0 carries the tail reach and the fold height; adjust 1 carries
                        // the notch depth.
                        Id = "0",
                        ScaleX = _scaleX[0],
                        ScaleY = _scaleY
                    },
                    new AdjustSaveInfo
                    {
                        Id = "1",
                        ScaleX = _scaleX[1],
                    }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // The null-conditional skips loading when the saved shape has no geometry, which
            // leaves the current scales in place.
            var adjusts = ((PresetGeometry) saveInfo.Geometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // Adjusts are read by position, not by Id. A list with one entry leaves the notch
            // depth unchanged.
            if (adjusts.Count > 0)
            {
                _scaleX[0] = adjusts[0].ScaleX;
                _scaleY = adjusts[0].ScaleY;
            }

            if (adjusts.Count > 1)
            {
                _scaleX[1] = adjusts[1].ScaleX;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Radii shared by every curl arc: x is W/30 and y is a quarter of h. With W = 150, H = 88
        /// and _scaleY = 0.2, that gives 5 by 4.4.
        /// </summary>
        private Size EllipseSize =>
            new Size(CurveRadiusScale * Size.Width, _scaleY * Size.Height * RadiusYScale);

        private Geometry GetDarkRightGeometry()
        {
            // 横幅的右侧深色部分
            var streamGeometryRight = new StreamGeometry();

            using (var streamGeometryContextRight = streamGeometryRight.Open())
            {
                // Closed fold piece p7 → p8 → p9 → p10 → p11 → p12. The arcs at both ends draw the
                // rolled edges, and closing the figure returns from p12 to p7. Returning inside
                // the using still disposes the context, which finalizes the stream.
                streamGeometryContextRight.BeginFigure(_allPoints[7], true, true);
                streamGeometryContextRight.ArcTo(_allPoints[8], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
                streamGeometryContextRight.LineTo(_allPoints[9], true, true);
                streamGeometryContextRight.ArcTo(_allPoints[10], EllipseSize, 0, false,
                    SweepDirection.Counterclockwise,
                    true, true);
                streamGeometryContextRight.ArcTo(_allPoints[11], EllipseSize, 0, false,
                    SweepDirection.Counterclockwise,
                    true, true);
                streamGeometryContextRight.LineTo(_allPoints[12], true, true);
                return streamGeometryRight;
            }
        }

        private Geometry GetDarkLeftGeometry()
        {
            // 横幅的左侧深色部分
            var streamGeometryLeft = new StreamGeometry();
            using (var streamGeometryContextLeft = streamGeometryLeft.Open())
            {
                // Mirror of the right fold, built from the mirrored points p13 to p18 in the same
                // order.
                streamGeometryContextLeft.BeginFigure(_allPoints[13], true, true);
                streamGeometryContextLeft.LineTo(_allPoints[14], true, true);
                streamGeometryContextLeft.ArcTo(_allPoints[15], EllipseSize, 0, false,
                    SweepDirection.Counterclockwise,
                    true, true);
                streamGeometryContextLeft.ArcTo(_allPoints[16], EllipseSize, 0, false,
                    SweepDirection.Counterclockwise,
                    true, true);
                streamGeometryContextLeft.LineTo(_allPoints[17], true, true);
                streamGeometryContextLeft.ArcTo(_allPoints[18], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
                return streamGeometryLeft;
            }
        }

        private Geometry GetRightGeometry()
        {
            // 横幅的右侧部分
            var streamGeometryRight = new StreamGeometry();
            using (var streamGeometryContextRight = streamGeometryRight.Open())
            {
                // Right tail: first the notched end p2 → p3 → p4 → p5 → p6 with IsSmoothJoin
                // joins, then the curl p7, p8, p9, p10 that it shares with the fold piece.
                streamGeometryContextRight.BeginFigure(_allPoints[2], true, true);
                streamGeometryContextRight.LineTo(_allPoints[3], true, IsSmoothJoin);
                streamGeometryContextRight.LineTo(_allPoints[4], true, IsSmoothJoin);
                streamGeometryContextRight.LineTo(_allPoints[5], true, IsSmoothJoin);
                streamGeometryContextRight.LineTo(_allPoints[6], true, IsSmoothJoin);

                streamGeometryContextRight.ArcTo(_allPoints[7], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
                streamGeometryContextRight.ArcTo(_allPoints[8], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
                streamGeometryContextRight.LineTo(_allPoints[9], true, true);
                streamGeometryContextRight.ArcTo(_allPoints[10], EllipseSize, 0, false, SweepDirection.Counterclockwise,
                    true,
                    true);
                return streamGeometryRight;
            }
        }

        private Geometry GetLeftGeometry()
        {
            // 横幅的左侧部分
            var streamGeometryLeft = new StreamGeometry();
            using (var streamGeometryContextLeft = streamGeometryLeft.Open())
            {
                // Left tail, traced in mirrored order: the curl p15 to p19 comes first and the
                // notched end p20 to p23 last.
                streamGeometryContextLeft.BeginFigure(_allPoints[15], true, true);
                streamGeometryContextLeft.ArcTo(_allPoints[16], EllipseSize, 0, false, SweepDirection.Counterclockwise,
                    true,
                    true);
                streamGeometryContextLeft.LineTo(_allPoints[17], true, true);
                streamGeometryContextLeft.ArcTo(_allPoints[18], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
                streamGeometryContextLeft.ArcTo(_allPoints[19], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);

                streamGeometryContextLeft.LineTo(_allPoints[20], true, IsSmoothJoin);
                streamGeometryContextLeft.LineTo(_allPoints[21], true, IsSmoothJoin);
                streamGeometryContextLeft.LineTo(_allPoints[22], true, IsSmoothJoin);
                streamGeometryContextLeft.LineTo(_allPoints[23], true, IsSmoothJoin);

                return streamGeometryLeft;
            }
        }

        private Geometry GetCenterGeometry()
        {
            var streamGeometry = new StreamGeometry();
            using (var streamGeometryContext = streamGeometry.Open())
            {
                // Traces the whole outline. It starts with the top curl p0–p1 and runs round the
                // right notched end. It crosses between the folds along y = H - h via p12 and p13,
                // then runs round the left notched end. The final arc reaches p25, and closing the
                // figure joins p25 back to p0.
                streamGeometryContext.BeginFigure(_allPoints[0], true, true);
                streamGeometryContext.ArcTo(_allPoints[1], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
                streamGeometryContext.LineTo(_allPoints[2], true, true);
                streamGeometryContext.LineTo(_allPoints[3], true, true);
                streamGeometryContext.LineTo(_allPoints[4], true, true);
                streamGeometryContext.LineTo(_allPoints[5], true, true);
                streamGeometryContext.LineTo(_allPoints[6], true, true);
                streamGeometryContext.ArcTo(_allPoints[7], EllipseSize, 0, false, SweepDirection.Clockwise, true, true);
                streamGeometryContext.LineTo(_allPoints[12], true, true);
                streamGeometryContext.LineTo(_allPoints[13], true, true);
                streamGeometryContext.LineTo(_allPoints[18], true, true);
                streamGeometryContext.ArcTo(_allPoints[19], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);

                streamGeometryContext.LineTo(_allPoints[20], true, true);
                streamGeometryContext.LineTo(_allPoints[21], true, true);
                streamGeometryContext.LineTo(_allPoints[22], true, true);
                streamGeometryContext.LineTo(_allPoints[23], true, true);
                streamGeometryContext.LineTo(_allPoints[24], true, true);

                streamGeometryContext.ArcTo(_allPoints[25], EllipseSize, 0, false, SweepDirection.Clockwise, true,
                    true);
            }

            return streamGeometry;
        }

        /// <summary>
        /// 获取所有的顶点坐标
        /// </summary>
        private List<Point> GetAllPoints()
        {
            // w1 is the tail reach and h the fold height, both in pixels. With W = 150, H = 88 and
            // the defaults, w1 = 30 and h = 17.6.
            var w1 = Size.Width * _scaleX[0];
            var h = Size.Height * _scaleY;

            // Only the right half, p0–p12, is computed here. For the example above: p0 = (115, 0),
            // p2 = (120, 17.6), p4 = (135, 52.8), p6 = (85, 88), p7 = (80, 83.6) and p12 = (80,
            // 70.4).
            var allPoints = new List<Point>();
            // p0
            allPoints.Add(new Point(Size.Width - (w1 + CurveRadiusScale * Size.Width),
                0));
            // p1
            allPoints.Add(new Point(Size.Width - w1,
                h * RadiusYScale));
            // p2
            allPoints.Add(new Point(Size.Width - w1, h));
            // p3
            allPoints.Add(new Point(Size.Width, h));
            // p4
            allPoints.Add(new Point(Size.Width - (Size.Width * _scaleX[1]),
                (Size.Height - h) * 0.5 + h));
            // p5
            allPoints.Add(new Point(Size.Width, Size.Height));
            // p6
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0] - DarkWidthScale) +
                CurveRadiusScale * Size.Width,
                Size.Height));
            // p7
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0] - DarkWidthScale),
                Size.Height - h * RadiusYScale));
            // p8
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0] - DarkWidthScale) +
                CurveRadiusScale * Size.Width,
                Size.Height - h * 0.5));
            // p9
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0]) -
                CurveRadiusScale * Size.Width,
                Size.Height - h * 0.5));
            // p10
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0]),
                Size.Height - h * 0.75));
            // p11
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0]) -
                CurveRadiusScale * Size.Width,
                Size.Height - h));
            // p12
            allPoints.Add(new Point(
                Size.Width * (1 - _scaleX[0] - DarkWidthScale),
                Size.Height - h));

            // temp is the same list, not a copy, so the mirrored points are appended to allPoints
            // itself. The loop finishes before AddRange, so the list is never changed while it is
            // being enumerated.
            var temp = allPoints; // 保存前半段坐标数组
            var reverse = new List<Point>();
            foreach (var item in temp)
            {
                // Mirrors across the vertical centre line: x becomes W - x and y is unchanged.
                reverse.Add(new Point(Size.Width - item.X, item.Y));
            }

            // Reversing makes index 25 - i the mirror of p_i, so p13 mirrors p12 and p25 mirrors
            // p0. The outline therefore continues round the shape without jumping back.
            reverse.Reverse();
            temp.AddRange(reverse);

            // The list now holds 26 points, indexed 0 to 25.
            return temp;
        }

        #endregion
    }
}
