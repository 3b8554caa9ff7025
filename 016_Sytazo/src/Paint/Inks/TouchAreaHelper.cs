/*
 * Turns the reported size of a touch contact into a pressure factor. Contact width and height are
 * converted from device units to device-independent pixels at 96 per inch. The larger of the two,
 * divided by StandWidth, becomes the pressure. The other checks tell whether points carry contact
 * width at all, and whether any pressure differs from the 0.5 default.
 */
using System.Windows.Input;
using System;
namespace Sytazo.Paint.Inks
{
    public static class TouchAreaHelper
    {
        /// <summary>
        /// Contact size, in device-independent pixels, that maps to full pressure.
        /// </summary>
        public const double StandWidth = 140;

        public static StylusPointCollection GetPressurStylusPoints(StylusPointCollection points)
        {
            // Each point is a struct copy, so the input collection stays unchanged; the result
            // keeps the same description.
            var result = new StylusPointCollection(points.Description);
            for (var i = 0; i < points.Count; i++)
            {
                var stylusPoint = points[i];
                var width = GetStylusPointWidthOrHeight(stylusPoint, true);
                var height = GetStylusPointWidthOrHeight(stylusPoint, false);
                // For example, a 70 by 35 contact gives 70/140 = 0.5; anything 140 or larger is
                // capped at 1, and zero stays zero.
                float pressure = (float)(Math.Max(width, height) / StandWidth);
                if (pressure > 1)
                {
                    pressure = 1;
                }

                if (pressure < 0)
                {
                    pressure = 0.00001f;
                }

                stylusPoint.PressureFactor = pressure;
                result.Add(stylusPoint);
            }

            return result;
        }

        public static bool HasTouchAreaInfo(StylusPointCollection points)
        {
            var stylusPointDescription = points.Description;
            return stylusPointDescription.HasProperty(StylusPointProperties.Width);
        }

        public static bool HasPressureInfo(StylusPointCollection points)
        {
            foreach (var stylusPoint in points)
            {
                // An empty collection returns false.
                if (Math.Abs(stylusPoint.PressureFactor - 0.5) > 0.00001)
                {
                    return true;
                }
            }

            return false;
        }

        public static double GetStylusPointWidthOrHeight(StylusPoint stylusPoint, bool isWidth)
        {
            var tablePixelWidth = isWidth ? StylusPointProperties.Width : StylusPointProperties.Height;
            var width = 0d;
            if (stylusPoint.HasProperty(tablePixelWidth))
            {
                width = stylusPoint.GetPropertyValue(tablePixelWidth);
                var pointPropertyInfo = stylusPoint.Description.GetPropertyInfo(tablePixelWidth);
                // A zero resolution gives a width of zero instead of dividing by zero, and a
                // missing property also returns zero.
                if (!AreClose(pointPropertyInfo.Resolution, 0))
                {
                    width /= pointPropertyInfo.Resolution;
                }
                else
                {
                    width = 0;
                }

                // For example, a raw value of 500 at 1000 units per centimeter is 0.5 cm, about
                // 0.197 in, which comes to about 18.9 px.
                if (pointPropertyInfo.Unit == StylusPointPropertyUnit.Centimeters)
                {
                    width = width / 2.54;
                }
                width = width * 96;
            }

            return width;
        }

        private static bool AreClose(double value1, double value2)
        {
            // in case they are Infinities (then epsilon check does not work)
            if (value1 == value2)
                return true;
            // This computes (|value1-value2| / (|value1| + |value2| + 10.0)) < DBL_EPSILON
            var eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 2.2204460492503131e-016;
            var delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }
    }
}
