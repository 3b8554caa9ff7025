// Stand-in for Sytazo.Paint.Framework.SelectionRotateTransformer (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Rotation snapping: angles near a multiple of 45 degrees snap to it.
    /// </summary>
    public static class SelectionRotateTransformer
    {
        private const double SnapStep = 45;

        private const double SnapThreshold = 5;

        /// <summary>
        /// The nearest multiple of 45 degrees and the distance to it.
        /// </summary>
        public static (double angle, double min) FindNearestMinAngle(double angle)
        {
            var nearest = Math.Round(angle / SnapStep) * SnapStep;
            return (nearest, Math.Abs(angle - nearest));
        }

        /// <summary>
        /// The nearest multiple of 45 degrees within the threshold, or the angle itself; and the deviation.
        /// </summary>
        public static (double angle, double deviation) FindNearestAngle(double angle, double? threshold)
        {
            var (nearest, min) = FindNearestMinAngle(angle);
            return min <= (threshold ?? SnapThreshold) ? (nearest, min) : (angle, min);
        }

        public static bool IsRotationBigEnough(double rotation, double threshold = 1) => Math.Abs(rotation) >= threshold;
    }
}
