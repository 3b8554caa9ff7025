/*
 * Smooths a stream of stroke points by buffering them and emitting points on quadratic Bezier
 * segments. Start or the first Next call seeds the buffer, each later Next yields two interpolated
 * points, and End clears the buffer between strokes. All state lives in the three nullable fields,
 * so one instance follows one stroke at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    public class BezierStrokePointGenerator
    {
        private Point? _p1;
        private Point? _p2;
        private Point? _p3;

        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// This is an iterator: the buffer is read and advanced only when the caller enumerates the
        /// result. A call whose result is never enumerated changes nothing.
        /// </summary>
        public IEnumerable<Point> Next(Point point)
        {
            if (!this.IsEnabled)
            {
                yield return point;
                yield break;
            }

            if (this._p1 is null)
            {
                this._p1 = point;
                yield break;
            }

            if (this._p2 is null)
            {
                this._p2 = point;
                yield break;
            }

            this._p3 = point;

            // The segment ends at the midpoint of the last two points, and the next segment starts
            // there. Example: (0,0), (10,0), (10,10) give end (10,5) and yield (0,0) and
            // (7.5,1.25).
            var end = new Point((this._p2.Value.X + this._p3.Value.X) / 2, (this._p2.Value.Y + this._p3.Value.Y) / 2);
            var points = this.CalculateBezierPoints(this._p1.Value, this._p2.Value, end);
            foreach (Point p in points)
            {
                yield return p;
            }

            this._p1 = end;
            this._p2 = this._p3;
        }

        /// <summary>
        /// Clears the buffer without yielding the points still held in it.
        /// </summary>
        public void End()
        {
            this._p1 = null;
            this._p2 = null;
            this._p3 = null;
        }

        public IEnumerable<Point> End(Point point)
        {
            foreach (Point p in this.Next(point))
            {
                yield return p;
            }

            this.End();
        }

        /// <summary>
        /// Seeds only the first slot and leaves the second slot as it was.
        /// </summary>
        public Point Start(Point point)
        {
            this._p1 = point;
            return point;
        }

        /// <summary>
        /// 采用贝塞尔曲线算法，获取平滑的点
        /// </summary>
        private IList<Point> CalculateBezierPoints(Point begin, Point handle, Point end)
        {
            // Takes two samples, at t = 0 and t = 0.5. The segment's end point is not sampled,
            // because it becomes the start of the next segment.
            double step = 0.5;
            var resultPoints = new List<Point>();
            double offset = 0;
            for (int i = 0; i < 2; i++)
            {
                resultPoints.Add(this.GetBezierPointByT(begin, handle, end, offset));
                offset += step;
            }

            return resultPoints;
        }

        private Point GetBezierPointByT(Point begin, Point handle, Point end, double t)
        {
            double t1 = Math.Pow(1 - t, 2);
            double x = t1 * begin.X + 2 * t * (1 - t) * handle.X + t * t * end.X;
            double y = t1 * begin.Y + 2 * t * (1 - t) * handle.Y + t * t * end.Y;

            return new Point(x, y);
        }
    }
}
