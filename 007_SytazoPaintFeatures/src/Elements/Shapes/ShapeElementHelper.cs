/*
 * Static geometry and input helpers for shape elements. They cover bounds and centers of point
 * sets, double-click detection, and generation of arrow-head and ellipse points. They also handle
 * line–line and line–circle intersection, sort points by angle around an intersection, and
 * hit-test a point against a shape's outline segment by segment. The rest are small utilities for
 * transforms, cursors, clamping, combined geometries and origins. Most methods depend only on
 * their arguments. The two IsDoubleClick overloads are the exception: each reads and updates its
 * own static previous-click fields, so that state is shared by every caller.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Resources;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.Paint.Framework;
    using Sytazo.Windows.Mathematics;

    /// <summary>
    /// 形体结点及附加功能提供的一些辅助函数和属性
    /// </summary>
    public static class ShapeElementHelper
    {
        #region Methods

        /// <summary>
        /// 根据点集合初始化定位点
        /// </summary>
        /// <param name="points">点的集合</param>
        /// <returns>初始化定位点</returns>
        /// <exception cref="ArgumentNullException"><paramref name="points"/> 为 <c>null</c>.</exception>
        public static Point InitLocationFromPoints([NotNull] List<Point> points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // X and Y minima are taken independently, so (3,8) and (5,2) give (3,2), which need
            // not be one of the inputs; an empty list returns (double.MaxValue, double.MaxValue).
            double minX = double.MaxValue, minY = double.MaxValue;
            foreach (Point point in points)
            {
                if (point.X < minX)
                {
                    minX = point.X;
                }

                if (point.Y < minY)
                {
                    minY = point.Y;
                }
            }

            return new Point(minX, minY);
        }

        /// <summary>
        /// 获取边界和中点
        /// </summary>
        /// <param name="keyPoints">关键点</param>
        /// <param name="strokeThickness">线条粗细</param>
        /// <param name="middle">中点</param>
        public static void GetBoundAndMiddle(IEnumerable<Point> keyPoints, double strokeThickness, out Point middle)
        {
            // 获取边界框
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            // Only the extremes are kept; the order of the points does not matter.
            foreach (var keyPoint in keyPoints)
            {
                if (maxX < keyPoint.X)
                {
                    maxX = keyPoint.X;
                }

                if (minX > keyPoint.X)
                {
                    minX = keyPoint.X;
                }

                if (maxY < keyPoint.Y)
                {
                    maxY = keyPoint.Y;
                }

                if (minY > keyPoint.Y)
                {
                    minY = keyPoint.Y;
                }
            }

            // 为了线的粗细，需要保证宽高不小于线的粗细
            var width = maxX - minX > strokeThickness ? maxX - minX : strokeThickness;
            // Example: key points (0,0) and (10,0) with thickness 4 give width 10 and height 4,
            // the zero height being raised to the thickness, so middle is (5,2). An empty sequence
            // makes both spans negative, so both fall back to strokeThickness.
            var height = maxY - minY > strokeThickness ? maxY - minY : strokeThickness;
            var p = new Point(minX, minY);
            middle = new Point(p.X + width / 2, p.Y + height / 2);
        }

        /// <summary>
        /// 双击事件是否满足
        /// </summary>
        /// <param name="point">委托参数</param>
        /// <param name="timeSpan">双击的时间</param>
        /// <param name="element">形体元素</param>
        /// <returns>是否满足</returns>
        public static bool IsDoubleClick(Point point, int timeSpan, string element)
        {
            // 比较是否重合，是否发生位移变化，同一个形体
            if (Math.Abs(timeSpan - _timeSpan) < 500 && Math.Abs(point.X - _prePoint.X) < 30.0 && Math.Abs(point.Y - _prePoint.Y) < 30.0)
            {
                // A hit needs an absolute time difference under 500, X and Y each within 30 of the
                // previous click, and the same element string; while _preElement is still null,
                // nothing matches.
                if (_preElement?.Equals(element) ?? false)
                {
                    return true;
                }
            }

            // State is stored only on a miss, so after a double click the earlier click stays the
            // reference and a third quick click at the same spot also returns true.
            _timeSpan = timeSpan;
            _prePoint = point;
            _preElement = element;
            return false;
        }

        /// <summary>
        /// 双击事件是否满足
        /// </summary>
        /// <param name="point">委托参数</param>
        /// <param name="timeSpan">双击的时间</param>
        /// <returns>是否满足</returns>
        public static bool IsDoubleClick(Point point, DateTime timeSpan)
        {
            // 比较是否重合，是否发生位移变化，同一个形体
            if ((timeSpan - _time).TotalMilliseconds < 500 && Math.Abs(point.X - _prePoint1.X) < 30.0 && Math.Abs(point.Y - _prePoint1.Y) < 30.0)
            {
                // This overload ignores the element and keeps separate state in _time and
                // _prePoint1; the time difference is signed, not absolute.
                return true;
            }

            _time = timeSpan;
            _prePoint1 = point;
            return false;
        }

        /// <summary>
        /// 获取箭头的点
        /// </summary>
        /// <param name="first">第一个点</param>
        /// <param name="last">第二个点</param>
        /// <param name="pt1">箭头上的某个点</param>
        /// <param name="pt2">箭头上的某个点</param>
        /// <param name="thickness">箭头粗细</param>
        public static void GetArrowPoints(Point first, Point last, ref Point pt1, ref Point pt2, double thickness)
        {
            // theta is the direction pointing from last back toward first, so the head's back
            // corners lie behind last along the line.
            double theta = Math.Atan2(first.Y - last.Y, first.X - last.X);
            double sint = Math.Sin(theta);
            double cost = Math.Cos(theta);
            // aw is the head's length along the line and bw its half-width across it, both scaled
            // by thickness; thickness 2 gives aw 10 and bw 5.
            var aw = 10 * thickness / 2;
            var bw = 5 * thickness / 2;
            // pt1 and pt2 are last plus (aw, bw) and (aw, -bw) rotated by theta. Example: first
            // (0,0), last (10,0), thickness 2 gives theta = π, pt1 = (0,-5) and pt2 = (0,5).
            pt1 = new Point(
                last.X + ((aw * cost) - (bw * sint)),
                last.Y + ((aw * sint) + (bw * cost)));
            pt2 = new Point(
                last.X + ((aw * cost) + (bw * sint)),
                last.Y - ((bw * cost) - (aw * sint)));
        }

        /// <summary>
        /// 获取椭圆的点
        /// </summary>
        /// <param name="center">中心点</param>
        /// <param name="a">x</param>
        /// <param name="b">y</param>
        /// <returns>椭圆的点</returns>
        public static List<Point> GetEllipsePoints(Point center, double a, double b)
        {
            // 椭圆的点是椭圆的中心经过偏移之后的点
            List<Point> points = new List<Point>();
            double startX = -a;
            // The step is a/25, so each half samples x across the full width in about 50 steps.
            double deltaX = a / 25;
            double tempA = Math.Pow(a, 2);
            double tempB = Math.Pow(b, 2);
            // Upper half: y = b·sqrt(1 - x²/a²) while x rises from -a to a.
            for (double x = startX; x <= a; x += deltaX)
            {
                double y = 1 - (Math.Pow(x, 2) / tempA);
                y = y * tempB;
                points.Add(new Point(x, Math.Pow(y, 0.5)));
            }

            // Lower half runs back from a to -a with negative y, so consecutive points trace the
            // ellipse around its center in one continuous path.
            for (double x = a; x >= -a; x -= deltaX)
            {
                double y = 1 - (Math.Pow(x, 2) / tempA);
                y = y * tempB;
                points.Add(new Point(x, -Math.Pow(y, 0.5)));
            }

            // Points were computed around the origin and are only now shifted to center.
            points = points.Select(x => new Point(x.X + center.X, x.Y + center.Y)).ToList();
            return points;
        }

        /// <summary>
        /// 获取两条线段的交点
        /// </summary>
        /// <param name="p1">线段上的某点</param>
        /// <param name="p2">线段上的某点</param>
        /// <param name="f1">方程F的某点</param>
        /// <param name="f2">方程F的某点</param>
        /// <returns>交点，不存在时为 null</returns>
        public static Point? GetIntersectPoint(Point p1, Point p2, Point f1, Point f2)
        {
            // Both pairs are treated as lines through their endpoints. The crossing is found first
            // and then kept only if the range checks pass; null means near-parallel lines or a
            // crossing that fails a check.
            double resultx, resulty;
            var xjudge = false;
            var yjudge = false;
            double minx = p1.X > p2.X ? p2.X : p1.X;
            double maxx = p1.X > p2.X ? p1.X : p2.X;
            double minxf = f1.X > f2.X ? f2.X : f1.X;
            double maxxf = f1.X > f2.X ? f1.X : f2.X;
            // p is vertical (X difference under 0.0001), so the crossing sits at x = p1.X on f's
            // line y = fk·x + fc.
            if (Math.Abs(p1.X - p2.X) < 0.0001)
            {
                // 添加F的直线判断
                var fk = (f1.Y - f2.Y) / (f1.X - f2.X);
                var fc = f1.Y - (fk * f1.X);
                resultx = p1.X;
                resulty = (fk * resultx) + fc;
                xjudge = ShapeElementHelper.IsContainNumber(resulty, p2.Y, p1.Y);
                yjudge = ShapeElementHelper.IsContainNumber(resultx, minxf, maxxf);
            }
            else if (Math.Abs(f1.X - f2.X) < 0.0001)
            {
                // 添加p的直线判断
                var pk = (p1.Y - p2.Y) / (p1.X - p2.X);
                var pc = p1.Y - (pk * p1.X);
                resultx = f1.X;
                resulty = (pk * resultx) + pc;
                xjudge = ShapeElementHelper.IsContainNumber(resultx, p2.X, p1.X);
                yjudge = ShapeElementHelper.IsContainNumber(resulty, f1.Y, f2.Y);
            }
            else
            {
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var c1 = p1.Y - (k1 * p1.X);
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var c2 = f1.Y - (k2 * f1.X);
                // Slopes closer than 0.01 are treated as parallel, and no point is returned.
                if (Math.Abs(k1 - k2) < 0.01)
                {
                    return null;
                }

                // Solves k1·x + c1 = k2·x + c2. Example: p (0,0)–(2,2) gives k1 1 and c1 0; f
                // (0,2)–(2,0) gives k2 -1 and c2 2. The crossing is x = 2/2 = 1, y = 1, inside
                // both spans, so (1,1) is returned.
                resultx = (c2 - c1) / (k1 - k2);
                resulty = (k1 * resultx) + c1;
                xjudge = ShapeElementHelper.IsContainNumber(resultx, minx, maxx);
                yjudge = ShapeElementHelper.IsContainNumber(resultx, minxf, maxxf);
            }

            if (xjudge && yjudge)
            {
                return new Point(resultx, resulty);
            }

            return null;
        }

        /// <summary>
        /// 获取修正模式的端点
        /// </summary>
        /// <param name="p1">线段上的点</param>
        /// <param name="p2">线段上的点</param>
        /// <param name="f1">方程F的点</param>
        /// <param name="f2">方程F的点</param>
        /// <returns>修正模式的端点</returns>
        public static Point GetPointOfCorrect(Point p1, Point p2, Point f1, Point f2)
        {
            // 获取直线方程和方程F的交点
            double resultx, resulty;
            // Same line–line intersection as GetIntersectPoint, but with no range checks and no
            // null result: the crossing of the infinite lines is returned.
            if (Math.Abs(p1.X - p2.X) < 0.0001)
            {
                // F方程的判断
                var fk = (f1.Y - f2.Y) / (f1.X - f2.X);
                var fc = f1.Y - (fk * f1.X);
                resultx = p1.X;
                resulty = (fk * resultx) + fc;
            }
            else if (Math.Abs(f1.X - f2.X) < 0.0001)
            {
                // p方程的判断
                var pk = (p1.Y - p2.Y) / (p1.X - p2.X);
                var pc = p1.Y - (pk * p1.X);
                resultx = f1.X;
                resulty = (pk * resultx) + pc;
            }
            else
            {
                var k1 = (p1.Y - p2.Y) / (p1.X - p2.X);
                var c1 = p1.Y - (k1 * p1.X);
                var k2 = (f1.Y - f2.Y) / (f1.X - f2.X);
                var c2 = f1.Y - (k2 * f1.X);
                // For nearly parallel lines (slope difference under 0.000001), the midpoint of p1
                // and f1 is used instead; p1 (0,0) and f1 (4,2) give (2,1).
                if (Math.Abs(k1 - k2) < 0.000001)
                {
                    resultx = (p1.X + f1.X) / 2;
                    resulty = (p1.Y + f1.Y) / 2;
                }
                else
                {
                    resultx = (c2 - c1) / (k1 - k2);
                    resulty = (k1 * resultx) + c1;
                }
            }
            return new Point(resultx, resulty);
        }

        /// <summary>
        /// 判断范围内的数字是否包含
        /// </summary>
        /// <param name="temp">比较的数字</param>
        /// <param name="a">a</param>
        /// <param name="b">b</param>
        /// <returns>判断范围内的数字是否包含</returns>
        public static bool IsContainNumber(double temp, double a, double b)
        {
            // Bounds may be passed in either order. Example: a 5, b 1, temp 5.05 passes because it
            // is within 0.1 of max, while temp 5.2 fails.
            double min, max;
            if (a > b)
            {
                min = b;
                max = a;
            }
            else
            {
                min = a;
                max = b;
            }

            // 由于绘制的过程中，线条与屏幕的交点可能存在误差，因此需要近似判断，约0.1,在点的附近与实际上包含
            return temp > min || Math.Abs(temp - min) < 0.1 ? temp < max || Math.Abs(temp - max) < 0.1 : false;
        }

        /// <summary>
        /// 获取直线与椭圆所在的范围
        /// </summary>
        /// <param name="center">圆心</param>
        /// <param name="radiu">半径</param>
        /// <param name="f1">线段上的某点</param>
        /// <param name="f2">线段上的某点</param>
        /// <returns>获取直线与椭圆所在的范围</returns>
        public static List<Point> GetEllipseIntersectPoint(Point center, double radiu, Point f1, Point f2)
        {
            var intersectPoints = new List<Point>();
            // Case of a vertical f through the center's column: each endpoint at or beyond the
            // radius adds the circle point in its direction, and endpoints inside the circle add
            // nothing. A vertical f elsewhere falls through to the general case.
            if (Nearly.Equals(f1.X, f2.X, 1e-7))
            {
                if (Nearly.Equals(center.X, f1.X, 1e-7))
                {
                    var v1 = f1 - center;
                    var v2 = f2 - center;
                    if (v1.Length >= radiu)
                    {
                        v1.Normalize();
                        intersectPoints.Add(center + (v1 * radiu));
                    }

                    if (v2.Length >= radiu)
                    {
                        v2.Normalize();
                        intersectPoints.Add(center + (v2 * radiu));
                    }

                    return intersectPoints;
                }
            }

            // (x, y) is the foot of the perpendicular from center on the line, the point of the
            // line closest to center.
            var dir = f2 - f1;
            // t projects center onto f1→f2. With f1 (0,0), f2 (10,0) and center (4,3), t = 0.4,
            // the foot is (4,0) and dis is 3.
            var t = ((center - f1) * dir) / dir.LengthSquared;
            double x = f1.X + (t * dir.X), y = f1.Y + (t * dir.Y);

            // Candidate points are accepted only when their X lies within f's X span, allowing
            // 0.01 of slack.
            var minx = f1.X > f2.X ? f2.X : f1.X;
            var maxx = f1.X > f2.X ? f1.X : f2.X;

            var point = new Point(x, y);

            var dis = (point - center).Length;
            // A secant lies at the foot plus or minus diff = sqrt(r² - dis²) along the line.
            // Continuing the example with radius 5, diff is 4, giving (0,0) and (8,0), and both
            // are added.
            if (dis < radiu)
            {
                // 表明与圆相交
                var diff = Math.Pow(Math.Pow(radiu, 2) - Math.Pow(dis, 2), 0.5);
                // 偏移向量就是平行于 f1到f2的向量
                var v = f1 - f2;
                v.Normalize();

                // 交点1
                var p1 = point + (diff * v);
                if (p1.X > minx || Math.Abs(p1.X - minx) < 0.01)
                {
                    if (p1.X < maxx || Math.Abs(p1.X - maxx) < 0.01)
                    {
                        intersectPoints.Add(p1);
                    }
                }

                // 交点2
                var p2 = point - (diff * v);
                if ((p2.X > minx || Math.Abs(p2.X - minx) < 0.01) && p2.X < maxx || Math.Abs(p2.X - maxx) < 0.01)
                {
                    intersectPoints.Add(p2);
                }
            }
            else if (Math.Abs(dis - radiu) < 0.1)
            {
                // 表明与圆相切
                var v = point - center;
                // Within 0.1 of tangency, the foot is pushed onto the circle along the
                // center-to-foot direction and added as a single point.
                v.Normalize();
                intersectPoints.Add((v * radiu) + center);
            }

            return intersectPoints;
        }

        /// <summary>
        /// 将箭头线段和交点重新排序为一个顺时针序列
        /// </summary>
        /// <param name="points">箭头线段和交点</param>
        /// <param name="intersection">交点</param>
        /// <returns>重新排序为一个顺时针序列的箭头</returns>
        public static List<Point> SortToAClockWise(List<Point> points, Point intersection)
        {
            // 确定基准向量，p0为基准
            // 以p0为基准计算其余向量与基准向量的旋转角度
            var a = points[0] - intersection;
            // points must be non-empty. Every other point is keyed by its signed angle in degrees
            // from points[0] as seen from intersection.
            var b = new List<KeyValuePair<double, Point>>(points.Count);
            for (var i = 1; i < points.Count; i++)
            {
                var v = points[i] - intersection;
                var angle = Vector.AngleBetween(a, v);
                b.Add(new KeyValuePair<double, Point>(angle, points[i]));
            }

            // 按照旋转角度从小到大排序，得到按照一个方向的有序点集
            var result = b.OrderBy(x => x.Key).ToList();

            // 0-360度 实际上角度判断可以反过来，无所谓正负
            // 两个方向的，一个为正，180以内，一个为负，180以内
            var posResult = result.Where(x => x.Key < 0).ToList();
            var negResult = result.Where(x => x.Key >= 0).ToList();

            // 方向1代表负角度，方向2代表正角度，因此需要将方向1的数据放到他的逆方向上去.修改起始角度方向
            var reResult = new List<Point>();
            // Output is points[0], then negative angles from nearest zero down toward -180, then
            // non-negative angles from largest down to 0, so angles keep decreasing modulo 360.
            // Example: keys 90, -90 and 45 give points[0], -90, 90, 45.
            reResult.Add(points[0]);
            for (var i = posResult.Count - 1; i >= 0; i--)
            {
                reResult.Add(posResult[i].Value);
            }

            for (var j = negResult.Count - 1; j >= 0; j--)
            {
                reResult.Add(negResult[j].Value);
            }

            return reResult;
        }

        /// <summary>
        /// 是否是线段
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>是否是线段</returns>
        public static bool IsLine(ShapeType type)
        {
            // Any other ShapeType returns false.
            return type == ShapeType.Line
                   || type == ShapeType.LineArrowEnd
                   || type == ShapeType.LineArrowStartEnd
                   || type == ShapeType.DashLine;
        }

        /// <summary>
        /// 将变换包装为变换组
        /// </summary>
        /// <param name="t">变换</param>
        /// <returns>包含该变换的变换组</returns>
        public static TransformGroup GetTransformGroup(Transform t)
        {
            return new TransformGroup { Children = { t } };
        }

        /// <summary>
        /// 获取鼠标的形状
        /// </summary>
        /// <param name="path">地址</param>
        /// <returns>获取鼠标的形状</returns>
        public static Cursor GetCursorFromPath(string path)
        {
            // path is parsed as an absolute URI; if GetResourceStream yields null, null is
            // returned instead of a cursor.
            StreamResourceInfo temp = Application.GetResourceStream(new Uri(path, UriKind.Absolute));
            if (temp == null)
            {
                return null;
            }

            // The second argument makes the cursor scale with DPI.
            Cursor cursor = new Cursor(temp.Stream, true);
            return cursor;
        }

        /// <summary>
        /// 捕获图形上的一个点
        /// </summary>
        /// <param name="geometry">图形上</param>
        /// <param name="p">要检查的点</param>
        /// <param name="thickness">线条粗细</param>
        /// <param name="strokePen">笔</param>
        /// <returns>是否在</returns>
        public static bool CheckPointOnGeometry(Geometry geometry, System.Windows.Point p, double thickness, Pen strokePen = null)
        {
            // 获取图形的FillPath
            var temp = new Pen(Brushes.White, 4 + thickness);

            // Caps and join are enums, so these tests fail only when strokePen is null; otherwise
            // all three are copied so the hit area matches the drawn ends.
            if (strokePen?.StartLineCap != null)
            {
                temp.StartLineCap = strokePen.StartLineCap;
            }

            if (strokePen?.EndLineCap != null)
            {
                temp.EndLineCap = strokePen.EndLineCap;
            }

            if (strokePen?.LineJoin != null)
            {
                temp.LineJoin = strokePen.LineJoin;
            }

            // The pen is 4 units wider than the stroke, so a point within about (thickness + 4)/2
            // of the path counts as on it.
            var material = geometry.GetWidenedPathGeometry(temp);

            // 检查对应点
            return material.FillContains(p);
        }

        /// <summary>
        /// 获取位于的结点
        /// </summary>
        /// <param name="element">形体元素</param>
        /// <param name="p">点</param>
        /// <param name="pen">笔</param>
        /// <returns>位于的结点</returns>
        public static int GetPreIndex(ShapeElement element, System.Windows.Point p, Pen pen = null)
        {
            // Walks the key points as a closed outline. A Bézier start consumes 3 nodes if cubic
            // and 2 if quadratic; a line joins i to i+1, and the last node joins back to 0.
            // Example: 5 nodes with a cubic at 1 give segments 0–1, 1–4 and 4–0.
            PointCollection points = element.KeyPoints;

            // 按照顺序遍历
            for (int i = 0; i < points.Count;)
            {
                Geometry temp;
                int finalIndex = i;

                // 如果是曲线,那么需要判断是哪种形式的曲线
                if (element.BezierInfo.BezierIndexList.Contains(i))
                {
                    // BezierIndexList and BezierTypes are parallel: the type of start node i sits
                    // at i's position in the index list.
                    var index = element.BezierInfo.BezierIndexList.IndexOf(i);
                    var type = element.BezierInfo.BezierTypes[index];
                    temp = GetBezierGeometry(element, i, type);

                    // 如果是二次贝塞尔曲线，加2,如果是三次需要加3
                    i = type == BezierType.Cubic ? i + 3 : i + 2;
                }
                else
                {
                    var lastIndex = i + 1 > points.Count - 1 ? 0 : i + 1;
                    temp = new LineGeometry(points[i], points[lastIndex]);
                    i++;
                }

                if (CheckPointOnGeometry(temp, p, element.Shape.StrokeThickness, pen))
                {
                    // Returns the start node of the first segment whose widened outline contains
                    // p; -1 means no segment was hit.
                    return finalIndex;
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取从指定结点开始的贝塞尔曲线
        /// </summary>
        /// <param name="e">形体元素</param>
        /// <param name="index">起始结点</param>
        /// <param name="type">贝塞尔曲线类型</param>
        /// <returns>贝塞尔曲线的geometry</returns>
        private static Geometry GetBezierGeometry(ShapeElement e, int index, BezierType type)
        {
            var geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                // Open, unfilled figure, so only its stroke matters once widened for hit-testing.
                context.BeginFigure(e.KeyPoints[index], false, false);
                if (type == BezierType.Quadratic)
                {
                    // The end node wraps to index 0 when it would pass the last key point, closing
                    // the curve onto the first node; control points are read directly from the
                    // following nodes.
                    var endIndex = index + 2 > e.KeyPoints.Count - 1 ? 0 : index + 2;
                    context.QuadraticBezierTo(e.KeyPoints[index + 1], e.KeyPoints[endIndex], true, true);
                }
                else if (type == BezierType.Cubic)
                {
                    var endIndex = index + 3 > e.KeyPoints.Count - 1 ? 0 : index + 3;
                    context.BezierTo(e.KeyPoints[index + 1], e.KeyPoints[index + 2], e.KeyPoints[endIndex], true, true);
                }
            }

            return geometry;
        }

        public static Geometry GetClipGeometry(this ShapeBase shape)
        {
            // Bounds grow by half the stroke, then a full stroke is padded on every side. Example:
            // (10,10,100,50) with thickness 4 becomes size 102×52, then a clip rect of
            // (6,6,110,60).
            Rect rect = shape.GetRenderBounds();
            rect.Width += shape.StrokeThickness / 2;
            rect.Height += shape.StrokeThickness / 2;
            var rec1 = new RectangleGeometry(
                new Rect(
                    new System.Windows.Point(rect.X - shape.StrokeThickness, rect.Y - shape.StrokeThickness),
                    new Size(rect.Width + (2 * shape.StrokeThickness), rect.Height + (2 * shape.StrokeThickness))));
            var pathGeometry = new PathGeometry();
            pathGeometry.AddGeometry(rec1);
            return pathGeometry;
        }

        public static System.Windows.Point GetLineAndEllipseInteractionPoint(System.Windows.Point point, System.Windows.Point centerPoint, System.Windows.Size ellipseSize)
        {
            // 需要计算的第一个长度，self.intermidiateLength
            // 椭圆的长轴和短轴的长度，主要是求出来焦点，还有计算的值，长轴，短轴
            double bx = Math.Max(ellipseSize.Width, ellipseSize.Height);
            double by = Math.Min(ellipseSize.Width, ellipseSize.Height);
            double cx = Math.Sqrt(1 - (by * by / (bx * bx)));
            Vector axisVec = ellipseSize.Width > ellipseSize.Height ? new Vector(1, 0) : new Vector(0, 1);

            // 计算长度
            var angle = Math.Cos(Vector.AngleBetween(point - centerPoint, axisVec) / 180 * Math.PI);
            double intermidiaLength = by / Math.Sqrt(1 - (cx * cx * angle * angle));
            var vector = point - centerPoint;
            vector.Normalize();
            return (vector * intermidiaLength) + centerPoint;
        }

        /// <summary>
        /// 获取指定范围内的值(处于min和max之间)
        /// </summary>
        /// <param name="current">当前值</param>
        /// <param name="min">指定的最小值</param>
        /// <param name="max">指定的最大值</param>
        /// <returns>指定范围的值</returns>
        public static double GetValueBetweenMinAndMax(double current, double min, double max)
        {
            // Example: current 5, min 0, max 10 returns 5; current -3 returns 0 and current 12
            // returns 10.
            return current < min ? min : (current > max ? max : current);
        }

        /// <summary>
        /// 获得组合的geometry
        /// </summary>
        /// <param name="geometries">geometry 列表</param>
        /// <returns>组合的geometry</returns>
        [NotNull]
        public static Geometry GetCombinedGeometry(List<Geometry> geometries)
        {
            if (geometries == null || geometries.Count == 0)
            {
                throw new ArgumentNullException("geometries is Null or Empty");
            }

            // Folds left to right into nested CombinedGeometry objects using the default union
            // mode, starting from null; g1, g2, g3 become Combined(Combined(Combined(null, g1),
            // g2), g3).
            Geometry allGeometry = null;

            foreach (Geometry geometry in geometries)
            {
                allGeometry = new CombinedGeometry(allGeometry, geometry);
            }

            return allGeometry;
        }

        public static System.Windows.Point GetOriginPoint(Element element)
        {
            // The visual origin is scaled by the bounds size, so it is treated as a fraction of
            // width and height; (0.5,0.5) with 200×100 bounds gives (100,50).
            var visualOriginP = ElementExtensions.GetVisualOriginPoint(element.Bounds, element.Rotation, element.LogicalOriginPoint);
            var x = visualOriginP.X * element.Bounds.Width;
            var y = visualOriginP.Y * element.Bounds.Height;
            return new System.Windows.Point(x, y);
        }
        #endregion

        #region Fields

        // 双击事件相关的属性
        private static System.Windows.Point _prePoint = new System.Windows.Point();

        /// <summary>
        /// _prePoint1 and _time serve the DateTime overload of IsDoubleClick, while _prePoint,
        /// _timeSpan and _preElement serve the int overload.
        /// </summary>
        private static System.Windows.Point _prePoint1 = new System.Windows.Point();

        private static int _timeSpan;

        /// <summary>
        /// Starts null, so the first call to the int overload never reports a double click.
        /// </summary>
        private static string _preElement;

        /// <summary>
        /// Starts at default(DateTime), so the first DateTime call sees a huge time difference and
        /// returns false.
        /// </summary>
        private static DateTime _time;
        #endregion
    }
}
