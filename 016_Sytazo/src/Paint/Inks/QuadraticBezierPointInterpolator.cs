/*
 * Smooths a live stroke by buffering points and emitting quadratic Bezier samples between
 * midpoints. After Start, Next stores points until three are known. It then draws a curve from the
 * first point, controlled by the second, to the midpoint of the second and third, and shifts so
 * that the midpoint becomes the next start. Start and End reset the buffered points. Next is a
 * lazy iterator, so its state only advances when its result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 二阶贝塞尔曲线插值
    /// </summary>
    public class QuadraticBezierPointInterpolator
    {
        /// <summary>
        /// 是否开启插值
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        
        /// <summary>
        /// 插值点数，null时使用按长度插值，非null时使用按点数插值
        /// </summary>
        public int? InterpolationCount { get; set; } = 2;

        /// <summary>
        /// 插值长度，插值长度越小，插值点越多
        /// </summary>
        public double InterpolationDistanceThreashold { get; set; } = 40;

        private Point? _p1 = null;
        private Point? _p2 = null;
        private Point? _p3 = null;

        /// <summary>
        /// 笔迹开始时调用
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public Point Start(Point point)
        {
            _p1 = point;
            _p2 = null;
            _p3 = null;
            return point;
        }

        /// <summary>
        /// 每个笔迹迭代时调用
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public IEnumerable<Point> Next(Point point)
        {
            // When disabled, points pass through unchanged and the buffered points are left
            // untouched.
            if (!IsEnabled)
            {
                yield return point;
                yield break;
            }

            if (!_p1.HasValue)
            {
                _p1 = point;
                yield break;
            }

            if (!_p2.HasValue)
            {
                _p2 = point;
                yield break;
            }

            // For example, p1 (0,0), p2 (10,0) and p3 (10,10) give an end of (10,5); with
            // InterpolationCount 2 this yields (0,0) and (7.5,1.25).
            _p3 = point;
            var end = new Point((_p2.Value.X + _p3.Value.X) / 2, (_p2.Value.Y + _p3.Value.Y) / 2);
            var points = CalculateBezierPoints(_p1.Value, _p2.Value, end);
            foreach (var p in points)
            {
                yield return p;
            }

            // The end point is not yielded here because t stops before 1; it becomes the first
            // sample of the next curve. These assignments run only if the caller enumerates every
            // point.
            _p1 = end;
            _p2 = _p3;
        }
        
        /// <summary>
        /// 笔迹结束之前被调用1次
        /// </summary>
        public void End()
        {
            _p1 = null;
            _p2 = null;
            _p3 = null;
        }
        
        /// <summary>
        /// 笔迹结束时被调用1次
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public IEnumerable<Point> End(Point point)
        {
            // The final point is handled like any other and the state is then cleared; the reset
            // runs only once this sequence is fully enumerated.
            foreach (var p in Next(point))
            {
                yield return p;
            }   
            End();   
        }

        private IEnumerable<Point> CalculateBezierPoints(Point begin, Point handle, Point end)
        {
            double count;
            if (InterpolationCount.HasValue)
            {
                count = InterpolationCount.Value;
            }
            else
            {
                // Length mode adds the two control-polygon legs, begin to handle and handle to
                // end, divides by the threshold and applies a floor of 2.
                var x1 = begin.X;
                var y1 = begin.Y;
                var x2 = end.X;
                var y2 = end.Y;
                var x3 = handle.X;
                var y3 = handle.Y;
                var l1 = Math.Sqrt((x1 - x3) * (x1 - x3) + (y1 - y3) * (y1 - y3));
                var l2 = Math.Sqrt((x2 - x3) * (x2 - x3) + (y2 - y3) * (y2 - y3));
                var l = l1 + l2;
                count = l / InterpolationDistanceThreashold;
                if (count < 2) count = 2;   
            }
            // A fractional count is rounded up by the loop test: legs totalling 100 with threshold
            // 40 give count 2.5, step 0.4 and samples at t = 0, 0.4 and 0.8. An InterpolationCount
            // of zero or below yields nothing.
            var step = 1.0 / count;
            var t = 0.0;
            for (int i = 0; i < count; i++)
            {
                var p = GetBezierPointByT(begin, handle, end, t);
                yield return p;
                t += step;
            }
        }
        
        private Point GetBezierPointByT(Point begin, Point handle, Point end, double t)
        {
            var x1 = begin.X;
            var y1 = begin.Y;
            var x2 = end.X;
            var y2 = end.Y;
            var x3 = handle.X;
            var y3 = handle.Y;
            
            // Quadratic Bezier: (1-t)²·begin + 2t(1-t)·handle + t²·end.
            var oneMinusTSquared = Math.Pow(1 - t, 2);
            var x = oneMinusTSquared * x1 + 2 * t * (1 - t) * x3 + t * t * x2;
            var y = oneMinusTSquared * y1 + 2 * t * (1 - t) * y3 + t * t * y2;
            return new Point(x, y);
        }
    }
}
