using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     点 Point 的一些额外方法。
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        ///     计算两点的中点。
        /// </summary>
        public static Point CalcCenterPoint(Point point1, Point point2)
        {
            return new Point((point1.X + point2.X) / 2.00, (point1.Y + point2.Y) / 2.00);
        }
        /// <summary>
        ///     获取两点的中点和垂直点，向量垂直方向为 X(vector.y,-vector.x) 方向；
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcCenterVerticalPoint(Point point1, Point point2, double length)
        {
            // If the two points coincide, the vector is zero and Normalize yields NaN components.
            var vector = point2 - point1;
            var center = CalcCenterPoint(point1, point2);

            // (y, −x) is the direction rotated by 90°. For example, the vector (1,0) gives (0,−1),
            // which is up in screen coordinates where y grows downward.
            var upVector = new Vector(vector.Y, -vector.X);
            upVector.Normalize();
            return center + upVector * length;
        }
        /// <summary>
        ///     获取两点的中点以及垂直方向的整数点; 
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Point CalcCenterVerticalIntegerPoint(Point point1, Point point2, double length)
        {
            return IntegerPoint(CalcCenterVerticalPoint(point1, point2, length));
        }
        /// <summary>
        ///     根据向量 得到垂直向量方向的点，距离 point2  为length;
        /// </summary>
        /// <param name="point1">点1</param>
        /// <param name="point2">点2</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static Point CalcEndVerticalPoint(Point point1, Point point2, double length)
        {
            var vector = point2 - point1;
            var upVector = new Vector(vector.Y, -vector.X);
            upVector.Normalize();
            // The offset is taken at point2, the end of the segment, not at its middle.
            return point2 + upVector * length;
        }

        /// <summary>
        ///     根据向量 得到垂直向量方向的整数点，距离 point2  为length;
        /// </summary>
        /// <param name="point1">点1</param>
        /// <param name="point2">点2</param>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static Point CalcEndVerticalIntegerPoint(Point point1, Point point2, double length)
        {
            return IntegerPoint(CalcEndVerticalPoint(point1, point2, length));
        }
        /// <summary>
        ///     根据垂直方向上两点距离point2 点width的长度获得垂直方向上两点，顺时针 point1下方，逆时针上方；
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Point[] CalcEndSidePoints(Point point1, Point point2, double width)
        {
            var vector = point2 - point1;
            var vertical = new Vector(vector.Y, -vector.X);
            vertical.Normalize();
            // The two points are mirror images about point2 and are 2×width apart.
            return new[]
            {
                point2 + vertical*width,
                point2 - vertical*width
            };
        }
        /// <summary>
        ///     根据垂直方向上两点距离point2 点width的长度获得垂直方向上两点整数点，顺时针 point1下方，逆时针上方；
        /// </summary>
        /// <param name="point1">上方点</param>
        /// <param name="point2">下方点</param>
        /// <param name="width">长度</param>
        /// <returns></returns>
        public static Point[] CalcEndSideIntegerPoints(Point point1, Point point2, double width)
        {
            var result = CalcEndSidePoints(point1, point2, width);
            return new[]
            {
                IntegerPoint(result[0]),
                IntegerPoint(result[1])
            };
        }
        /// <summary>
        ///     根据垂直方向上两点距离point1和point2 点都向垂直方向获得height的长度获得垂直方向上的两点，右边为 point2下方，逆时针 point1上方；
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point[] CalcBothUpPoints(Point point1, Point point2, double height)
        {
            var vector = point2 - point1;
            var vertical = new Vector(vector.Y, -vector.X);
            vertical.Normalize();
            // Both ends shift by the same offset, which gives a segment parallel to point1→point2.
            return new[]
            {
                point1 + vertical*height,
                point2 + vertical*height
            };
        }
        /// <summary>
        ///     根据垂直方向上两点距离point1和point2 点都向垂直方向获得height的长度获得垂直方向上的两整数点，右边为 point2下方，逆时针 point1上方；
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point[] CalcBothUpIntegerPoints(Point point1, Point point2, double height)
        {
            var result = CalcBothUpPoints(point1, point2, height);
            return new[]
            {
                IntegerPoint(result[0]),
                IntegerPoint(result[1])
            };
        }
        /// <summary>
        ///     用点组成的路径元素转化为 路径；
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public static PathGeometry GeneratePathGeometry(IList<Point> points)
        {
            // An empty list throws at points[0]. The figure is closed, so the last point joins
            // back to the first.
            var pathFigure = new PathFigure()
            {
                StartPoint = points[0],
                IsClosed = true
            };

            foreach (var point in points.Skip(1))
            {
                pathFigure.Segments.Add(new LineSegment()
                {
                    Point = point
                });
            }
            return new PathGeometry(new[] { pathFigure });
        }
        /// <summary>
        ///     将点坐标转化为整数点；
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Point IntegerPoint(Point point)
        {
            // The cast truncates toward zero rather than rounding. For example, −1.7 becomes −1
            // and 1.7 becomes 1.
            return new Point((int)point.X, (int)point.Y);
        }
    }
}
