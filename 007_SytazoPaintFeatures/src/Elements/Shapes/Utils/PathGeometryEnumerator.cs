/*
 * Replays an existing WPF PathGeometry as visitor calls, in the same order a path string produces
 * them: Start, one F for the fill rule, then for each figure an M at its start point, one call per
 * matched segment, and Z if the figure is closed, ending with Complete. Only line, cubic,
 * quadratic and arc segments are matched; other segment types produce no call.
 */
using System;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;


namespace Sytazo.Paint.Features.Elements.Shapes.Utils
{
    /// <summary>
    /// 用于访问或者解构 <see cref="PathGeometry"/> 属性的类.
    /// </summary>
    public static class PathGeometryEnumerator
    {
        /// <summary>
        /// 将传入的 <see cref="PathGeometry"/> 枚举出路径数据.
        /// </summary>
        /// <param name="pathGeometry">要执行解构的路径.</param>
        /// <param name="decorator">一个适配器模式类, 用于操作别的</param>
        public static void Visit([NotNull] PathGeometry pathGeometry, [NotNull] IPathGeometryVisitor decorator)
        {
            // Both checks run before Start, so the visitor receives no calls on bad input.
            if (pathGeometry is null) throw new ArgumentNullException("传入的 pathGeometry 为 null, 无法解析");
            if (decorator is null) throw new ArgumentNullException("传入的 decorator 为 null, 无法解析");

            decorator.Start();

            // True means EvenOdd, the same flag meaning FSyntax produces.
            decorator.F(pathGeometry.FillRule == FillRule.EvenOdd);
            foreach (var pathFigure in pathGeometry.Figures)
            {
                decorator.M(pathFigure.StartPoint);

                foreach (var segment in pathFigure.Segments)
                {
                    switch (segment)
                    {
                        case LineSegment lineSegment:
                            decorator.L(lineSegment.Point);
                            break;
                        case BezierSegment bezierSegment:
                            decorator.C(bezierSegment.Point1, bezierSegment.Point2, bezierSegment.Point3);
                            break;
                        case QuadraticBezierSegment quadraticBezierSegment:
                            decorator.Q(quadraticBezierSegment.Point1, quadraticBezierSegment.Point2);
                            break;
                        case ArcSegment arcSegment:
                            // SweepDirection becomes a bool: Clockwise gives true,
                            // Counterclockwise gives false.
                            decorator.A(arcSegment.Size, arcSegment.RotationAngle, arcSegment.IsLargeArc,
                                arcSegment.SweepDirection == SweepDirection.Clockwise, arcSegment.Point);
                            break;
                    }
                }

                // 绘制多边形. 这里注意数据闭合.
                if (pathFigure.IsClosed)
                {
                    // Emitted after all segments, so the closing edge follows the last one.
                    decorator.Z();
                }
            }

            decorator.Complete();
        }
    }
}
