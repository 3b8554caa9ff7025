/*
 * Fixes one scale and builds every precise double, point and rect with it, so values from one
 * factory can be added, subtracted and compared as integers without a scale mismatch.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics
{
    public class IntegerPreciseDoubleFactory
    {
        private readonly double _scale;

        public IntegerPreciseDoubleFactory(double scale)
        {
            _scale = scale;
            // Bounds of the raw integer range; as numbers they are int.MinValue/scale and
            // int.MaxValue/scale.
            MinValue = new IntegerPreciseDouble(int.MinValue, scale);
            MaxValue = new IntegerPreciseDouble(int.MaxValue, scale);
        }

        public IntegerPreciseDouble MinValue { get; }
        public IntegerPreciseDouble MaxValue { get; }

        /// <summary>
        /// Convert scales and truncates real values, while Create takes integers already in scaled
        /// units.
        /// </summary>
        public IntegerPreciseDouble Convert(double value) => new IntegerPreciseDouble(value, _scale);

        public IntegerPrecisePoint Convert(Point point) => new IntegerPrecisePoint(point, _scale);

        public IntegerPreciseRect Convert(Rect rect) => new IntegerPreciseRect(rect, _scale);

        public IntegerPreciseDouble Create(int value) => new IntegerPreciseDouble(value, _scale);

        public IntegerPrecisePoint Create(int x, int y) => new IntegerPrecisePoint(x, y, _scale);

        public IntegerPreciseRect Create(int x, int y, int width, int height) =>
            new IntegerPreciseRect(x, y, width, height, _scale);
    }
}
