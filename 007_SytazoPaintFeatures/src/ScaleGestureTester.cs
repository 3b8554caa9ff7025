/*
 * Decides whether recent touch traces form a pinch-zoom gesture. IsScaleGesture first checks the
 * manipulator count and the velocities, then runs a trace test. That test keeps only points
 * passing Timestamp.IsWithin(500) and pairs up every remaining trace. The gesture counts as
 * scaling when at least one pair has enough points, at least one roughly straight trace, and
 * start-to-end directions that diverge by a large angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    static class ScaleGestureTester
    {
        /// <summary>
        /// 是否放大手势
        /// </summary>
        /// <param name="tracePoints"></param>
        /// <param name="manipulatorCount"></param>
        /// <param name="scaleVelocity"></param>
        /// <param name="translateVelocity"></param>
        /// <returns></returns>
        public static bool IsScaleGesture(Dictionary<int, List<TouchPoint>> tracePoints, int manipulatorCount, double scaleVelocity, double translateVelocity)
        {
            // With two fingers the trace test decides, as long as the translation velocity stays
            // below 0.5.
            if (manipulatorCount == 2 && IsScalingGestureInternal(tracePoints) && translateVelocity < 0.5)
            {
                return true;
            }

            // Three or more fingers are held to a stricter rule: translation must be nearly zero
            // (below 0.1), and scale velocity must exceed both 0.1 and the translation velocity.
            // These cheap checks run before the trace test.
            if (manipulatorCount > 2 && translateVelocity < 0.1 && scaleVelocity > 0.1 && scaleVelocity > translateVelocity && IsScalingGestureInternal(tracePoints))
            {
                return true;
            }

            return false;
        }

        private static bool IsScalingGestureInternal(Dictionary<int, List<TouchPoint>> tracePoints)
        {
            var recentTracePoints = GetRecentTracePoints(tracePoints);

            var gestures = GetEachPair(recentTracePoints.Values.ToArray());

            // With exactly two active traces, the directions must differ by at least 90 degrees
            // and each trace needs 4 points. Otherwise the limits are 145 degrees and 6 points. A
            // single trace forms no pair, so the result is false.
            int angle = 90;
            int minPointCount = 4;
            if (recentTracePoints.Count != 2)
            {
                angle = 145;
                minPointCount = 6;
            }
            int scalingCount = gestures.Count(x => IsTwoPointsScalingGesture(x.Item1, x.Item2, minPointCount, angle));

            return scalingCount > 0;
        }

        /// <summary>
        /// 获取当前激活的Manipulator
        /// </summary>
        /// <param name="tracePoints"></param>
        /// <returns></returns>
        private static Dictionary<int, List<TouchPoint>> GetRecentTracePoints(Dictionary<int, List<TouchPoint>> tracePoints)
        {
            // Traces with no recent point are dropped entirely, so every list returned is
            // non-empty, which GetDirectionVector relies on through First and Last.
            Dictionary<int, List<TouchPoint>> recentTracePoints = new Dictionary<int, List<TouchPoint>>();
            foreach (KeyValuePair<int, List<TouchPoint>> keyValuePair in tracePoints)
            {
                List<TouchPoint> traceList =
                    keyValuePair.Value.Where(x => x.Timestamp.IsWithin(500)).ToList();
                if (traceList.Any())
                    recentTracePoints.Add(keyValuePair.Key, traceList);
            }
            return recentTracePoints;
        }

        /// <summary>
        /// 获取两两配对的Manipulator
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private static IEnumerable<Tuple<List<TouchPoint>, List<TouchPoint>>> GetEachPair(List<TouchPoint>[] source)
        {
            var result = new List<Tuple<List<TouchPoint>, List<TouchPoint>>>();
            // Produces every unordered pair once: for 3 traces, (0,1), (0,2) and (1,2). Fewer than
            // 2 traces give an empty list.
            for (int i = 0; i < source.Length - 1; i++)
            {
                for (int j = i + 1; j < source.Length; j++)
                {
                    result.Add(new Tuple<List<TouchPoint>, List<TouchPoint>>(source[i], source[j]));
                }
            }
            return result;
        }

        private static bool IsTwoPointsScalingGesture(List<TouchPoint> trace1, List<TouchPoint> trace2, int minPointCount, double angle)
        {
            // A pair is rejected here only when neither trace is linear; one straight trace is
            // enough to continue.
            if (!IsLinearTrace(trace1) && !IsLinearTrace(trace2))
            {
                return false;
            }
            if (trace1.Count < minPointCount || trace2.Count < minPointCount)
            {
                return false;
            }
            var vector1 = GetDirectionVector(trace1);
            var vector2 = GetDirectionVector(trace2);
            // AngleBetween gives a signed angle in degrees, so its absolute value measures how far
            // the two directions diverge. Fingers moving apart or together point nearly opposite:
            // 170 degrees passes both thresholds, while a parallel drag near 0 fails.
            if (Math.Abs(Vector.AngleBetween(vector1, vector2)) < angle)
            {
                return false;
            }
            return true;
        }


        private static bool IsLinearTrace(List<TouchPoint> trace)
        {
            // Each step between consecutive points must lie within 30 degrees of the overall
            // start-to-end direction; a single sideways step makes the trace non-linear.
            var directionVector = GetDirectionVector(trace);
            for (int i = 0; i < trace.Count - 1; i++)
            {
                Vector v = trace[i + 1].Position - trace[i].Position;
                if (Math.Abs(Vector.AngleBetween(directionVector, v)) > 30)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取方向向量
        /// </summary>
        /// <param name="trace"></param>
        /// <returns></returns>
        private static Vector GetDirectionVector(List<TouchPoint> trace)
        {
            // Net displacement from the first point to the last; it needs a non-empty list, which
            // the recency filter guarantees.
            return trace.Last().Position - trace.First().Position;
        }
    }
}
