/*
 * Smooths incremental stylus input by inserting points along quadratic Bezier curves between
 * samples. Interpolate first drops new points lying nearly on the last kept point. When at least
 * two points are already collected, it passes the rest to InterpolateInner with the last two
 * collected points. InterpolateInner slides a three-point window (p0, p1, p2) over the new points
 * and fills each long gap from p1 to p2 with GetQuadraticBezierPoints. That method fits a curve
 * through p1 and samples only its part after p1, blending pressure along with position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     贝塞尔曲线插值。
    /// </summary>
    public static class BezierInterpolation
    {
        private static StylusPointCollection InterpolateInner(StylusPoint p0, StylusPoint p1, StylusPointCollection newPoints, double bezierInterpolationThreshold = 5)
        {
            // The output keeps the input's point description, so inserted points carry the same
            // properties.
            var result = new StylusPointCollection(newPoints.Description);
            foreach (var p2 in newPoints)
            {
                var length = (p2.V() - p1.V()).Length;
                // steps is the number of points inserted in the gap from p1 to p2, rounded down;
                // with threshold 5, a 12-unit gap gives 2 inserted points plus p2, and a gap under
                // 5 gives 0, so p2 is added as is.
                int steps = (int)(length / bezierInterpolationThreshold);
                if (steps == 0)
                {
                    result.Add(p2);
                    p0 = p1;
                    p1 = p2;
                }
                else
                {
                    List<StylusPoint> newPoints2 = GetQuadraticBezierPoints(p0, p1, p2, steps);

                    foreach (var p in newPoints2)
                    {
                        result.Add(p);
                    }
                    // newPoints2 holds at least one inserted point plus p2, so Count - 2 is the
                    // last inserted point; the next curve starts from it rather than from the old
                    // p1.
                    p0 = newPoints2[newPoints2.Count - 2];
                    p1 = p2;
                }
            }

            if (!result.Any())
            {
                result.Add(newPoints.Last());
            }

            return result;
        }

        private static StylusPoint GetQuadraticBezierPoint(StylusPoint p0, StylusPoint p1, StylusPoint p2, double t)
        {
            StylusPoint result = p0;
            var v0 = p0.V();
            var v1 = p1.V();
            var v2 = p2.V();
            var v = (1 - t) * (1 - t) * v0 + 2 * (1 - t) * t * v1 + t * t * v2;
            result.X = v.X;
            result.Y = v.Y;
            // Pressure runs linearly in t from p0 to p2; all other values are copied from p0.
            result.PressureFactor = p0.PressureFactor + (float)t * (p2.PressureFactor - p0.PressureFactor);
            return result;
        }

        private static StylusPoint GetQuadraticBezierP1(StylusPoint p0, StylusPoint pt, StylusPoint p2, double t)
        {
            StylusPoint result = p0;
            var v0 = p0.V();
            var vt = pt.V();
            var v2 = p2.V();
            // Solves B(t) = pt for the control point, so the curve passes through pt at t; this
            // needs 0 < t < 1, which GetQuadraticBezierT gives whenever p2 differs from pt.
            var v1 = (vt - t * t * v2 - (1 - t) * (1 - t) * v0) / (2 * (1 - t) * t);
            var endPoint = p0;
            result.X = v1.X;
            result.Y = v1.Y;
            // endPoint is p0, so the control point keeps p0's pressure.
            result.PressureFactor = p0.PressureFactor + (float)t * (endPoint.PressureFactor - p0.PressureFactor);
            return result;
        }

        private static Vector V(this StylusPoint p)
        {
            return new Vector(p.X, p.Y);
        }

        private static List<StylusPoint> GetQuadraticBezierPoints(StylusPoint p0, StylusPoint pt, StylusPoint p2, int steps)
        {
            var results = new List<StylusPoint>();
            var t = GetQuadraticBezierT(p0, pt, p2);
            var p1 = GetQuadraticBezierP1(p0, pt, p2, t);

            for (int i = 1; i <= steps; i++)
            {
                // Samples lie strictly between t and 1, covering only the stretch after pt; with t
                // = 0.4 and steps = 2 they are 0.6 and 0.8, and then p2 itself is appended.
                var t2 = t + i / (steps + 1.0) * (1 - t);
                var p = GetQuadraticBezierPoint(p0, p1, p2, t2);
                results.Add(p);
            }
            results.Add(p2);
            return results;
        }

        private static double GetQuadraticBezierT(StylusPoint p0, StylusPoint pt, StylusPoint p2)
        {
            double dp0 = (pt.V() - p0.V()).Length;
            double dp1 = (pt.V() - p0.V()).Length + (p2.V() - pt.V()).Length;
            // Chord-length estimate of where pt sits along p0, pt, p2.
            var t = dp0 / dp1;
            // AngleBetween is in degrees: a turn under 4 degrees either way shifts t 20% of the
            // way toward 1, and any sharper turn shifts it 5%. With (0,0), (3,0), (9,0), t goes
            // from 1/3 to about 0.467.
            if (Math.Abs(Vector.AngleBetween(pt.V() - p0.V(), p2.V() - pt.V())) < 4)
            {
                t = t + (1 - t) * 0.2;
            }
            else
            {
                t = t + (1 - t) * 0.05;
            }
            return t;
        }

        private static IEnumerable<StylusPoint> FilterClosedPoints(StylusPointCollection points, StylusPoint firstPoint, double tolerance)
        {
            var current = firstPoint;
            foreach (var point in points)
            {
                // A point is kept only if it is not Nearly.Equals the last kept point; the first
                // comparison is with the last collected point.
                if (!Nearly.Equals(point.ToPoint(), current.ToPoint(), tolerance))
                {
                    current = point;
                    yield return point;
                }
            }
        }
        /// <summary>
        ///     贝塞尔插值算法实现。
        /// </summary>
        /// <param name="newPoints">整体处理后的输入点集合。</param>
        /// <param name="collectedStylusPoints"></param>
        /// <param name="bezierInterpolationThreshold">贝塞尔插值的阈值。</param>
        /// <param name="pointMinDistance">原始点集和插值结果之间的距离阈值。</param>
        public static StylusPointCollection Interpolate(StylusPointCollection newPoints, IList<StylusPoint> collectedStylusPoints, double bezierInterpolationThreshold = 5, double pointMinDistance = 0.5)
        {
            if (collectedStylusPoints.Count == 0)
                return newPoints;

            var lastCollectedPoint = collectedStylusPoints[collectedStylusPoints.Count - 1];

            var closedPoints = FilterClosedPoints(newPoints, lastCollectedPoint, pointMinDistance).ToArray();
            var result = closedPoints.Any() ? new StylusPointCollection(closedPoints)
                : new StylusPointCollection(newPoints.Description);

            if (!result.Any())
                return result;

            // With a single collected point there is no p0, so the points are only filtered, not
            // interpolated.
            if (collectedStylusPoints.Count is 1)
                return result;

            return InterpolateInner(collectedStylusPoints[collectedStylusPoints.Count - 2], lastCollectedPoint, result, bezierInterpolationThreshold);
        }
    }
}
