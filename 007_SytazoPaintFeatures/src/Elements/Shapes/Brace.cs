/*
 * Draws an open curly brace through three key points: the two ends and the tip between them. One
 * adjust value, _scaleY, is multiplied by MinValue to give the vertical size of each curl arc.
 * Dragging the handle keeps that size between 0 and a quarter of the shape height. RedrawGeometry
 * writes the path into BaseGeometry, and the drag and mirror paths both call InvalidateVisual
 * afterwards. Toggling IsMirror reverses the sweep of every arc.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class Brace : ShapeBase
    {
        private double _scaleY = 0.2; // 有滑动控制点时使用

        public Brace()
        {
            IsClosed = false; // 大括号是不闭合的曲线
            IsContainText = false;
            Stroke = ShapeReferenceInfo.Stroke ?? ShapeDefaultInfo.DefaultStroke; // 描边
            // Uses the reference stroke width unless it is effectively zero, in which case it
            // falls back to 2.
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2; // 描边粗细

            KeyPoints = new PointCollection
            {
                new Point(50, 0), // 关键点为 屏幕中间一端坐标
                new Point(0, 100),
                new Point(50, 200) // 关键点为 屏幕中间另一端坐标
            }; // 默认大小。
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult
            {
                Width = 5d / 7 * size.Width // 宽度为5/7
            };
        }

        public override void RedrawGeometry()
        {
            // With the default key points, width = |50 - 0|/2 = 25, so each arc spans 25
            // horizontally and _scaleY*MinValue vertically.
            var height = _scaleY * MinValue;
            var width = System.Math.Abs(0.5 * (KeyPoints[0].X - KeyPoints[1].X));
            var arcSize = new Size(width, height); // 圆弧大小

            BaseGeometry = CreateBraceGeometry(0, width, height, arcSize);
        }

        /// <summary>
        /// Path: from the end, arc to the stem at (startX, height), run the stem down to one arc
        /// height above the tip, then arc into the tip. It then arcs back out, runs the stem down
        /// again and arcs into the far end. The figure is neither filled nor closed, so only the
        /// stroke shows.
        /// </summary>
        private Geometry CreateBraceGeometry(int index, double width, double height, Size arcSize)
        {
            var streamGeometry = new StreamGeometry();

            using (var streamGeometryContext = streamGeometry.Open())
            {
                // 在指定点开始前，会自动提起笔，从关键点开始画
                streamGeometryContext.BeginFigure(KeyPoints[index], false, false);

                // 首先计算出来弧线第一个终点的坐标
                var startX = index > 0 ? KeyPoints[index].X + width : width;

                // 弧线
                streamGeometryContext.ArcTo(new Point(startX, height), arcSize, 0, false,
                    IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
                // 中间线
                streamGeometryContext.LineTo(new Point(startX, KeyPoints[index + 1].Y - height), true, IsSmoothJoin);
                // 弧线
                streamGeometryContext.ArcTo(KeyPoints[index + 1], arcSize, 0, false,
                        IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin)
                    ; // 弧线

                // Leaves the tip with the same sweep it entered with, returning to the stem at
                // startX one arc height below the tip.
                streamGeometryContext.ArcTo(new Point(startX, KeyPoints[index + 1].Y + height), arcSize, 0, false,
                        IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, IsSmoothJoin)
                    ; // 弧线
                                      // 中间线
                streamGeometryContext.LineTo(new Point(startX, KeyPoints[index + 2].Y - height), true, IsSmoothJoin);
                // 弧线
                streamGeometryContext.ArcTo(KeyPoints[index + 2], arcSize, 0, false,
                    IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, IsSmoothJoin);
            }

            return streamGeometry;
        }

        protected override void ClearAndSetControlPoints()
        {
            // 考虑到图形会实时变化，每次绘制之前都需要清空控制点数组
            ControlPoints.Clear();
            // 大括号控制点横坐标始终保证在线条上，纵坐标可以调节
            if (_scaleY * MinValue > Size.Height / 4.0)
            {
                // Cuts a stored fraction back when it would make the arcs taller than a quarter of
                // the height. For example, H = 200 caps the arc height at 50.
                _scaleY = Size.Height / 4.0 / MinValue;
            }
            // The handle keeps the stem's x; only its y follows the arc height.
            ControlPoints.Add(0, new Point(System.Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2.0, _scaleY * MinValue));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Only the drag's y is used, clamped to 0…H/4, the same cap that
            // ClearAndSetControlPoints applies.
            var height = point.Y;
            if (height < 0)
            {
                height = 0;
            }
            if (height > Size.Height / 4.0)
            {
                height = Size.Height / 4.0;
            }
            _scaleY = height / MinValue;
            // Moves the existing handle in place instead of rebuilding the handles through
            // ClearAndSetControlPoints.
            ControlPoints[index] = new Point(System.Math.Abs(KeyPoints[0].X - KeyPoints[1].X) / 2.0, height);
            RedrawGeometry();
            // RedrawGeometry does not invalidate by itself, so the repaint is requested here.
            InvalidateVisual();
        }

        #region 保存与读取

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // A single adjust that holds only the arc-height fraction.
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
            // Reads the first adjust by position. A missing geometry or adjust list keeps the
            // current value.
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
            // IsMirror is flipped and SetKeypointsSymmetry runs before the redraw, so the path is
            // rebuilt with both changes.
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            RedrawGeometry();
            InvalidateVisual();
        }
        #endregion
    }

}
