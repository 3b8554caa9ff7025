/*
 * Draws an open square bracket: an arc from the top end to the spine, a straight spine, and an arc
 * to the bottom end. _scaleY times MinValue sets the corner arc height, which is clamped to half
 * the shape height. IsMirror picks which way the arcs bend and which side the single handle sits
 * on. Dragging the handle or mirroring rebuilds BaseGeometry and repaints.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class Bracket : ShapeBase
    {
        private double _scaleY = 0.3; // 有滑动控制点时使用

        public Bracket()
        {
            IsClosed = false; // 中括号是不闭合的曲线
            IsContainText = false;
            Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke; // 描边
            // Takes the reference stroke width when it is above 0.001; otherwise the width is 2.
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2; // 描边粗细

            KeyPoints = new PointCollection
            {
                new Point(50, 0), // 关键点为 屏幕中间一端坐标
                new Point(0, 100),
                new Point(50, 200) // 关键点为 屏幕中间另一端坐标
            }; // 默认大小。
        }

        public override void RedrawGeometry()
        {
            BaseGeometry = DrawBracketGeometry();
        }

        private Geometry DrawBracketGeometry()
        {
            var streamGeometry = new StreamGeometry();
            var height = _scaleY * MinValue;
            // The arc width is the full horizontal gap between the end and the spine, which is 50
            // with the default key points.
            var arcSize = new Size(System.Math.Abs(KeyPoints[0].X - KeyPoints[1].X), height); // 椭圆长轴在边域内部。
            using (var streamGeometryContext = streamGeometry.Open()) // 获取流几何上下文
            {
                // Runs once, with i = 0, so every i > 0 test below picks its second option:
                // counterclockwise arcs when unmirrored, clockwise when mirrored.
                for (var i = 0; i < 3; i += 3)
                {
                    streamGeometryContext.BeginFigure(KeyPoints[i], false, false);
                    if (!IsMirror)
                    {
                        streamGeometryContext.ArcTo(new Point(KeyPoints[i + 1].X, height), arcSize, 0, false,
                            i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin); // 弧线
                        // The spine ends at Size.Height - height, measured from the shape bounds
                        // rather than from KeyPoints[2].
                        streamGeometryContext.LineTo(new Point(KeyPoints[i + 1].X, Size.Height - height), true,
                            IsSmoothJoin); // 中间线
                        streamGeometryContext.ArcTo(KeyPoints[i + 2], arcSize, 0, false,
                            i > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true,
                            IsSmoothJoin); // 弧线
                    }
                    else
                    {
                        streamGeometryContext.ArcTo(new Point(KeyPoints[i + 1].X, height), arcSize, 0, false,
                            i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true,
                            IsSmoothJoin); // 弧线
                        streamGeometryContext.LineTo(new Point(KeyPoints[i + 1].X, Size.Height - height), true,
                            IsSmoothJoin); // 中间线
                        streamGeometryContext.ArcTo(KeyPoints[i + 2], arcSize, 0, false,
                            i > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true,
                            IsSmoothJoin); // 弧线
                    }
                }

                return streamGeometry;
            }
        }

        protected override void ClearAndSetControlPoints()
        {
            // 考虑到图形会实时变化，每次绘制之前都需要清空控制点数组
            ControlPoints.Clear();
            // 中括号控制点纵坐标始终保证在线条上，横坐标可以调节
            if (_scaleY * MinValue > Size.Height / 2.0)
            {
                // Caps the arc height at H/2 so the spine length never goes negative. For example,
                // H = 200 allows at most 100.
                _scaleY = Size.Height / 2.0 / MinValue;
            }

            var height = _scaleY * MinValue;
            // Unmirrored, the handle sits on the left edge; mirrored, it sits on the right edge.
            // Either way it is at the arc height.
            ControlPoints.Add(0, !IsMirror ? new Point(0, height) : new Point(Size.Width, height));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only the drag's y is used, clamped to 0…H/2.
            var height = point.Y;
            if (height < 0)
            {
                height = 0;
            }
            else if (height > (0.5 * Size.Height))
            {
                height = (0.5 * Size.Height);
            }

            _scaleY = height / MinValue;
            // The handle's x follows KeyPoints[1].X when unmirrored (0 with the default points)
            // and the right edge when mirrored. The handle slot is overwritten in place.
            ControlPoints[index] = new Point(IsMirror ? Size.Width : KeyPoints[1].X, _scaleY * MinValue);
            RedrawGeometry();
            // RedrawGeometry does not invalidate, so the repaint is requested here.
            InvalidateVisual();
        }

        #region 保存与读取

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // A single adjust holding the arc-height fraction.
            var geometry = new PresetGeometry()
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>()
                {
                    new AdjustSaveInfo
                    {
                        Id = "0",
                        ScaleY = _scaleY
                    }
                }
            };
            return geometry;
        }
        
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // Reads the first adjust by position. A null geometry or adjust list keeps the current
            // value.
            if (saveInfo.Geometry == null)
            {
                return;
            }
            var adjusts = ((PresetGeometry) saveInfo.Geometry).Adjusts;
            if (adjusts == null)
            {
                return;
            }
            _scaleY = adjusts[0].ScaleY;
        }
        #endregion

        #region 重写基类方法

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            RedrawGeometry();
            InvalidateVisual();
            // Runs last so the handle moves to the edge that matches the new IsMirror.
            ClearAndSetControlPoints();
        }
        #endregion
    }
}
