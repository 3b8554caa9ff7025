/*
 * Draws a rectangle with four equal circular corners, optionally united with a triangle that turns
 * it into a speech bubble. RedrawGeometry rebuilds the outline from KeyPoints and the corner
 * radius MinValue * _cornerScale, and adds the triangle built from _scaleX and _scaleY when
 * IsBubble is set. Handle 0 on the top edge drags the corner ratio and handle 1 drags the
 * triangle's tip; DrawPreviewGeometry updates the ratio and the handle together, then redraws.
 * Both ratios are saved as two positional adjust entries, and mirroring only flips the tip across
 * the vertical centre line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework.Helpers;
using Sytazo.Storage.Standard;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 圆角矩形图元基类
    /// </summary>
    internal class RoundRectangleShape : ShapeBase
    {
        /// <summary>
        /// 是否开启气泡形状模式
        /// </summary>
        private bool _isBubble;

        /// <summary>
        /// 是否开启气泡形状模式
        /// </summary>
        public bool IsBubble
        {
            get => _isBubble;
            set
            {
                // Setting IsBubble either way also resets KeyPoints to a 200 by 100 rectangle;
                // nothing is redrawn here.
                _isBubble = value;
                KeyPoints = new PointCollection
                {
                    new Point(0, 0),
                    new Point(200, 0),
                    new Point(200, 100),
                    new Point(0, 100)
                };
            }
        }

        /// <summary>
        /// 圆角矩形弧度比例
        /// </summary>
        private double _cornerScale = 1 / 6d;

        /// <summary>
        /// 是否水平
        /// </summary>
        private bool _isHorizon = true;

        /// <summary>
        /// 气泡形状与控制点相对与框选区域入口坐标的水平缩放比例
        /// </summary>
        private double _scaleX = 1 / 3d;

        /// <summary>
        /// 气泡形状与控制点相对与框选区域入口坐标的垂直缩放比例
        /// </summary>
        private double _scaleY = 1.2;

        /// <summary>
        /// Size and KeyPoints start as matching 150 by 150 corners listed clockwise from the
        /// origin, the order GetRoundPoints depends on.
        /// </summary>
        public RoundRectangleShape()
        {
            Size = new Size(150, 150);
            KeyPoints = new PointCollection
                {
                    new Point(0, 0),
                    new Point(150, 0),
                    new Point(150, 150),
                    new Point(0, 150)
                };
        }
        
        /// <summary>
        /// Text editor width is 6/7 of the shape width when that is under 20, otherwise the width
        /// minus 20: width 210 gives 190, width 14 gives 12.
        /// </summary>
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            double GetSizeWidth()
            {
                double width = 6 / 7d * size.Width;
                return width < 20 ? width : size.Width - 20;
            }

            return new TextEditorLocationInfoSetResult
            {
                Width = GetSizeWidth()
            };
        }

        /// <summary>
        /// 重绘几何图形（此处重绘前先调整基础点和控制点的位置）
        /// </summary>
        public override void RedrawGeometry()
        {
            // Radius scales with MinValue; dragging caps _cornerScale at 0.5, so the radius is at
            // most half of MinValue.
            var corwidth = MinValue * _cornerScale;

            List<Point> keyPoints = GetRoundPoints(corwidth);
            StreamGeometry rectGeometry = new StreamGeometry();
            // The context is ended with ctx.Close() instead of a using block; the geometry is only
            // complete after that call.
            StreamGeometryContext ctx = rectGeometry.Open();
            ctx.BeginFigure(keyPoints[0], true, true);
            // Walks the eight points in pairs: a straight edge to the odd point, then a clockwise
            // arc of radius corwidth to the next even point; the last arc wraps to point 0 to
            // finish the top-left corner.
            for (var i = 1; i < keyPoints.Count; i += 2)
            {
                ctx.LineTo(keyPoints[i], true, true);
                Point point = i + 1 < keyPoints.Count ? keyPoints[i + 1] : keyPoints[0];
                ctx.ArcTo(point, new Size(corwidth, corwidth),
                    90, false, SweepDirection.Clockwise, true, IsSmoothJoin);
            }
            ctx.Close();

            // The triangle's base runs through the box centre, so after the Union only the part
            // reaching toward the tip shows outside the rectangle.
            if (IsBubble)
            {
                Geometry bubble = CreateTriangle();
                PathGeometry combineGeometry = Geometry.Combine(rectGeometry, bubble, GeometryCombineMode.Union, null);
                BaseGeometry = combineGeometry;
            }
            else
            {
                BaseGeometry = rectGeometry;
            }
        }

        private Geometry CreateTriangle()
        {
            // The tip sits at fractions of the box size and may lie outside it; the defaults put
            // it at a third of the width and 1.2 times the height, below the bottom edge.
            Point bubblePoint = new Point(Size.Width * _scaleX, Size.Height * _scaleY);
            Point trianglePoint1;
            Point trianglePoint2;

            GetTrianglePoints(bubblePoint, out trianglePoint1, out trianglePoint2);
            
            StreamGeometry triangleGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = triangleGeometry.Open())
            {
                ctx.BeginFigure(bubblePoint, true, true);
                ctx.LineTo(trianglePoint1, true, IsSmoothJoin);
                ctx.LineTo(trianglePoint2, true, IsSmoothJoin);
            }
            return triangleGeometry;
        }

        /// <summary>
        /// Base corners lie on the line through the centre perpendicular to the centre-to-tip
        /// vector, each 3/8 of the smaller side away. Example: 200 by 100 with tip (66.7, 120)
        /// gives vector (-33.3, 70), length 77.5, perpendicular (0.90, 0.43), side 37.5, corners
        /// about (133.9, 66.1) and (66.1, 33.9).
        /// </summary>
        private void GetTrianglePoints(Point bubblePoint, out Point trianglePoint1, out Point trianglePoint2)
        {
            Point center = new Point(Size.Width / 2, Size.Height / 2);

            Vector bubbleVector = bubblePoint - center;
            double mode = Math.Pow(bubbleVector.X * bubbleVector.X + bubbleVector.Y * bubbleVector.Y, 0.5);

            Vector unitVector1 = new Vector(bubbleVector.Y / mode, -bubbleVector.X / mode);
            Vector unitVector2 = new Vector(-bubbleVector.Y / mode, bubbleVector.X / mode);
            
            double sideLength = Math.Min(Size.Width, Size.Height) * (3.0 / 8);
            
            trianglePoint1 = center + unitVector1 * sideLength;
            trianglePoint2 = center + unitVector2 * sideLength;
        }

        /// <summary>
        /// 获取带弧角的新点
        /// </summary>
        /// <returns></returns>
        private List<Point> GetRoundPoints(double cornerwidth)
        {
            // Each corner of KeyPoints is moved cornerwidth inward along X and, after the first,
            // along Y, giving the two ends of its arc; the first corner's Y point (0, cornerwidth)
            // is appended last so the outline can close.
            List<Point> points = new List<Point>();

            for (int i = 0; i < KeyPoints.Count; i++)
            {
                Point point = KeyPoints[i];
                double x;
                // X at or below 0 counts as the left side and moves right; anything else moves
                // left. Y works the same way.
                if (point.X <= 0)
                {
                    x = point.X + cornerwidth;
                }
                else
                {
                    x = point.X - cornerwidth;
                }
                points.Add(new Point(x, point.Y));

                if (i != 0)
                {
                    double y;
                    if (point.Y <= 0)
                    {
                        y = point.Y + cornerwidth;
                    }
                    else
                    {
                        y = point.Y - cornerwidth;
                    }
                    points.Add(new Point(point.X, y));
                }
            }

            points.Add(new Point(0, cornerwidth));
            // For the bottom-right corner the loop emits the bottom-edge point before the
            // right-edge point; the swap restores clockwise order. With 150 by 150 and 25: (25,0),
            // (125,0), (150,25), (150,125), (125,150), (25,150), (0,125), (0,25).
            ExChangePoint(points, 3, 4);
            return points;
        }

        /// <summary>
        /// 交换点
        /// </summary>
        private void ExChangePoint(List<Point> points, int index1, int index2)
        {
            Point tempPoint = points[index1];
            points[index1] = points[index2];
            points[index2] = tempPoint;
        }

        /// <summary>
        /// 清空控制点并添加新的控制点（控制点需要全部在重写，因为圆角矩形的点集合发生了变化）
        /// </summary>
        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();

            // Handle 0 sits on the top edge, one radius from the left; handle 1, only for bubbles,
            // sits on the tip.
            double cornerLengthMin = Size.Width < Size.Height ? Size.Width : Size.Height;
            ControlPoints.Add(0, new Point(_cornerScale * cornerLengthMin, 0));
            
            if (IsBubble)
            {
                ControlPoints.Add(1, new Point(Size.Width * _scaleX, Size.Height * _scaleY));
            }
        }
        
        /// <summary>
        /// 拖拽弧角位置控制点预览图元形状
        /// </summary>
        /// <param name="index">序号</param>
        /// <param name="point">坐标位置</param>
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Index 0 is the corner handle and any other index is treated as the tip; the helpers
            // move the handle themselves instead of rebuilding all handles.
            if (index == 0)
            {
                DrawRoundRectangle(index, point);
            }
            else
            {
                DrawRoundBubble(index, point);
            }

            RedrawGeometry();
            this.InvalidateVisual();
        }

        private void DrawRoundRectangle(int index, Point point)
        {
            // Ratio is drag X over MinValue, clamped to [0, 0.5]: with MinValue 150, X 30 gives
            // 0.2 (radius 30), X 100 gives 0.67, capped to 0.5 (radius 75). The drag's Y is
            // ignored and the handle snaps back to the top edge.
            _cornerScale = point.X / MinValue;
            if (_cornerScale > 0.5)
            {
                _cornerScale = 0.5;
            }
            else if (_cornerScale < 0)
            {
                _cornerScale = 0;
            }

            ControlPoints[index] = new Point(_cornerScale * MinValue, 0);
        }

        private void DrawRoundBubble(int index, Point point)
        {
            _isHorizon = true;
            // The tip follows the drag with no clamping, so the ratios can leave [0, 1] and the
            // tip can leave the box.
            _scaleX = point.X / Size.Width;
            _scaleY = point.Y / Size.Height;
            ControlPoints[index] = point;
            
            // _isHorizon is cleared when the tip lies within 20 degrees of horizontal as seen from
            // either reference point, at a quarter or three quarters of the width on the middle
            // row.
            Point topPoint = new Point(Size.Width * 0.25, Size.Height * 0.5);
            Point bottomPoint = new Point(Size.Width * 0.75, Size.Height * 0.5);
            
            Vector vectorTop = topPoint - point;
            Vector vectorBottom = bottomPoint - point;
            Vector vectorHorizon = new Vector(1, 0);
            
            double angleVectorTopAndHorizon = Math.Abs(Vector.AngleBetween(vectorTop, vectorHorizon));
            double angleVectorBottomAndHorizon = Math.Abs(Vector.AngleBetween(vectorBottom, vectorHorizon));

            if (angleVectorTopAndHorizon < 20 || angleVectorTopAndHorizon > 160 || angleVectorBottomAndHorizon < 20 ||
                angleVectorBottomAndHorizon > 160)
            {
                _isHorizon = false;
            }
        }

        /// <summary>
        /// 获取调整信息
        /// </summary>
        /// <returns></returns>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry geometry = new PresetGeometry();
            geometry.GeometryType = ShapeType.ToString();
            // Two entries are written even without a bubble: Id "0" carries the corner ratio in
            // ScaleX only, and Id "1" carries the tip ratios.
            geometry.Adjusts = new List<AdjustSaveInfo>
            {
                new AdjustSaveInfo
                {
                    Id = "0",
                    ScaleX = _cornerScale
                },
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
            // Entries are read by position: the first sets the corner ratio, the second the tip
            // ratios. A null Geometry or Adjusts, or a shorter list, leaves the rest unchanged,
            // and nothing is redrawn here.
            var adjust = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry)?.Adjusts;
            if (adjust == null)
            {
                return;
            }

            if (adjust.Count > 0)
            {
                _cornerScale = adjust[0].ScaleX;
            }

            if (adjust.Count > 1)
            {
                _scaleX = adjust[1].ScaleX;
                _scaleY = adjust[1].ScaleY;
            }
        }
        
        public override void SetSymmetry()
        {
            // The rounded rectangle is already symmetric, so only a bubble changes: its tip
            // reflects about the vertical centre line, e.g. _scaleX 1/3 becomes 2/3.
            if (!IsBubble)
            {
                return;
            }

            _scaleX = 1d - _scaleX;
            ClearAndSetControlPoints();
            RedrawGeometry();
            this.InvalidateVisual();
        }
    }
}
