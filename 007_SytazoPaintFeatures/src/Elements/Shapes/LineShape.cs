/*
 * Draws a straight line between the first and last key points, with optional arrowheads at either
 * end. RefreshKeyPoints moves the points so their bounding box starts at the origin and sizes the
 * shape to that box. It then computes arrowheads into a dictionary keyed by tip point and calls
 * RedrawGeometry, which builds the line and arrow geometries. OnRender, the render-bounds code and
 * the shadow code all read those geometries. Saving stores each endpoint as a fraction of the
 * shape size, and loading multiplies those fractions by the current size.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Features.Storage;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Features.Utils;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 直线
    /// </summary>
    internal class LineShape : LineShapeBase
    {
        #region 字段

        /// <summary>
        /// Maps each arrow tip to its two wing points; holds at most two entries, and a start arrow
        /// on the same point as the end arrow overwrites it.
        /// </summary>
        private readonly Dictionary<Point, List<Point>> _arrowPointsDictionary = new Dictionary<Point, List<Point>>();
        private StreamGeometry _arrowGeometry;
        #endregion

        /// <summary>
        /// Any entry means at least one end has an arrow; this gates arrow drawing, render bounds
        /// and shadow geometry.
        /// </summary>
        private bool ContainsArrow
            => _arrowPointsDictionary.Any();

        #region 构造方法

        public LineShape()
        {
            // Falls back to the default stroke, and to thickness 2.0 when the reference thickness
            // is 0.001 or less; the arrow pen starts from the same brush and width.
            Stroke = (ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke);
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2.0;
            ArrowPen = new Pen(Stroke, StrokeThickness);

            // A new line defaults to a 300-unit horizontal segment from the origin.
            KeyPoints = new PointCollection
            {
                new Point(0.0, 0.0),
                new Point(300.0, 0.0)
            };

            IsClosed = false;

            //鼠标进入，线条不透明度降为原来的 60%
            MouseEnter += LineShape_MouseEnter;
            // Leaving restores the opacity that the enter handler lowered.
            MouseLeave += (s, e) => { Opacity = ShapeCurrentOpacity; };
            // 默认包含箭头
            IsContainArrow = true;
            IsContainText = false;
        }

        #endregion 构造方法

        #region 鼠标进入事件

        private void LineShape_MouseEnter(object sender, MouseEventArgs e)
        {
            Opacity = 0.6 * ShapeCurrentOpacity;
        }

        #endregion 鼠标进入事件

        #region 重绘几何图形

        /// <summary>
        /// 重绘几何图形
        /// </summary>
        public override sealed void RedrawGeometry()
        {
            // Only the first and last key points are used, as one open, unfilled figure, so any
            // middle points are ignored.
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                // 开始图形
                context.BeginFigure(KeyPoints.First(), false, false);
                context.LineTo(KeyPoints.Last(), isStroked: true, isSmoothJoin: true);
            }
            // 对线进行重新绘制
            BaseGeometry = geometry;
            if (!ContainsArrow)
                return;
            // 绘制箭头
            _arrowGeometry = new StreamGeometry();
            // The using declaration closes the context when the method returns, which commits the
            // arrow figures to the StreamGeometry.
            using var ctx = _arrowGeometry.Open();
            foreach (var (k, v) in _arrowPointsDictionary)
            {
                if (v != null)
                {
                    // Each arrowhead is one open polyline from a wing to the tip and out to the
                    // other wing.
                    ctx.BeginFigure(v[0], false, false);
                    ctx.LineTo(k, isStroked: true, isSmoothJoin: false);
                    ctx.LineTo(v[1], isStroked: true, isSmoothJoin: false);
                }
            }
        }
        #endregion 重绘几何图形

        #region 绘制图形

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The line is drawn with EnhancePen before the base rendering; arrows are drawn
            // afterwards with a transparent fill and a freshly refreshed ArrowPen.
            drawingContext.DrawGeometry(Fill, EnhancePen, BaseGeometry);

            base.OnRender(drawingContext);

            if (ContainsArrow)
            {
                RefreshArrowPen(ArrowPen);
                drawingContext.DrawGeometry(Brushes.Transparent, ArrowPen, _arrowGeometry);
            }
        }

        #endregion 绘制图形

        /// <summary>
        /// 改变关键点之后调用的方法
        /// </summary>
        public override sealed void RefreshKeyPoints()
        {
            // Cleared first so an arrow switched off since the last refresh is not drawn;
            // SetPointsInfo runs before the ends are read, so arrows use origin-based coordinates.
            _arrowPointsDictionary.Clear();

            // 设置关键点信息
            SetPointsInfo();
            // 设置终点的箭头
            var startPoint = KeyPoints.First();
            var endPoint = KeyPoints.Last();

            if (EndArrow == ArrowType.Arrow)
            {
                // 获取箭头的两个点
                Point point1 = default;
                Point point2 = default;
                // Start then end is passed, so this arrowhead points towards endPoint; the
                // dictionary is empty here, so Add cannot hit a duplicate key.
                GetArrowPoints(startPoint, endPoint, ref point1, ref point2);
                _arrowPointsDictionary.Add(endPoint, new List<Point>
                {
                    point1,
                    point2
                });
            }

            // If both ends coincide the start arrow replaces the end arrow, because the end arrow
            // already used that point as key.
            if (StartArrow == ArrowType.Arrow)
            {
                // 获取箭头的两个点
                Point point1 = default;
                Point point2 = default;
                // The arguments are reversed so this arrowhead points towards startPoint.
                GetArrowPoints(endPoint, startPoint, ref point1, ref point2);
                _arrowPointsDictionary[startPoint] = new List<Point>
                {
                    point1,
                    point2
                };
            }

            // Text position and geometry are rebuilt only after the points and arrows are final.
            SetTextLocationInfo();
            RedrawGeometry();
        }

        /// <summary>
        /// 设置线元素关键点的信息
        /// </summary>
        private void SetPointsInfo()
        {
            // Finds the bounding box, shifts every point so its top-left is at the origin, and
            // sizes the shape to the box. Example: (50, 80) and (10, 20) become (40, 60) and (0,
            // 0) with size 40 by 60; a horizontal line gets height 0, which SetSize raises to its
            // minimum.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (Point point in KeyPoints)
            {
                if (maxX < point.X)
                {
                    maxX = point.X;
                }

                if (minX > point.X)
                {
                    minX = point.X;
                }

                if (maxY < point.Y)
                {
                    maxY = point.Y;
                }

                if (minY > point.Y)
                {
                    minY = point.Y;
                }
            }

            // 设置线的点的位置
            for (int i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - minX, KeyPoints[i].Y - minY);
            }

            // 设置线的大小
            SetSize(maxX - minX, maxY - minY);
        }

        /// <summary>
        /// Stores each endpoint as a fraction of the shape size under ids 0 and 1. Example: (0, 60)
        /// in a 40 by 60 shape saves 0 and 1.
        /// </summary>
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var presetGeometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo
                    {
                        Id = "0",
                        ScaleX = KeyPoints[0].X / Size.Width,
                        ScaleY = KeyPoints[0].Y / Size.Height
                    },

                    new AdjustSaveInfo
                    {
                        Id = "1",
                        ScaleX = KeyPoints[1].X / Size.Width,
                        ScaleY = KeyPoints[1].Y / Size.Height
                    },
                }
            };
            return presetGeometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
                return;

            // At least two adjusts are read; if both ends are (0, 0), the line would collapse to
            // one point, so the second end moves to the far corner (1, 1).
            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;

            if (adjusts == null)
                return;

            // 检查并修正数据
            if (adjusts[0].ScaleX == 0 && adjusts[0].ScaleY == 0 && adjusts[1].ScaleX == 0 && adjusts[1].ScaleY == 0)
            {
                // (0, 0) -> (0, 0) 是非法的数据
                adjusts[1].ScaleX = 1;
                adjusts[1].ScaleY = 1;
            }

            // 把几何图形设置为对应的坐标
            KeyPoints[0] = new System.Windows.Point(adjusts[0].ScaleX * Size.Width, adjusts[0].ScaleY * Size.Height);
            // Fractions are multiplied by the current Size, so on a 200 by 100 shape, adjusts (0,
            // 0) and (1, 1) give key points (0, 0) and (200, 100).
            KeyPoints[1] = new System.Windows.Point(adjusts[1].ScaleX * Size.Width, adjusts[1].ScaleY * Size.Height);
        }

        /// <summary>
        /// 获取渲染区域的大小
        /// </summary>
        public override Rect GetRenderBounds()
        {
            // With arrows, the bounds cover the line and arrow geometries widened by DefaultPen,
            // since the wings can reach past the line's own box.
            if (!ContainsArrow)
            {
                // 当不包含箭头的时候，就是基础的大小
                return base.GetRenderBounds();
            }

            // 考虑到线的宽度，计算渲染区域时需要传入画笔
            return GetRenderGeometry().GetRenderBounds(DefaultPen);
        }

        /// <summary>
        /// 设置对称
        /// </summary>
        public override void SetSymmetry()
        {
            // RefreshKeyPoints renormalises the mirrored points and rebuilds the arrows so they
            // stay on their ends.
            IsMirror = !IsMirror;
            // 更改关键点，形状大小会自动根据关键点重新计算
            SetKeypointsSymmetry();
            RefreshKeyPoints();
            InvalidateVisual();
        }

        /// <summary>
        /// 该方法返回的集合用于当前图形元素的计算
        /// </summary>
        public override Geometry GetRenderGeometry()
        {
            // Groups the line with the arrow geometry when present, so bounds calculations include
            // the arrows.
            var geometryGroup = new GeometryGroup();
            geometryGroup.Children.Add(BaseGeometry);
            if (ContainsArrow)
            {
                geometryGroup.Children.Add(_arrowGeometry);
            }

            return geometryGroup;
        }

        [CanBeNull]
        public override DrawingVisual GetShadowDrawingVisual(CustomShadowContext customShadowContext)
        {
            // Arrow geometry goes to the shadow helper as a separate list; with no arrow the list
            // stays null.
            IList<Geometry?>? mirrorLocalGeometries = null;

            if (ContainsArrow)
            {
                mirrorLocalGeometries = new List<Geometry?>();
                mirrorLocalGeometries.Add(_arrowGeometry);
            }

            return ShapeElementShadowHelper.GetLineShadowDrawingVisual(customShadowContext, BaseGeometry,
                mirrorLocalGeometries);
        }
    }
}
