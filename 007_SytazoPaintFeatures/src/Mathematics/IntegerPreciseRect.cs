/*
 * Stores a rectangle as four integers in units of 1/scale, so comparisons and offsets are exact
 * integer operations. The Rect constructor multiplies each coordinate by the scale and truncates
 * the result. The getters return the raw integers, or IntegerPreciseDouble and IntegerPrecisePoint
 * values carrying the same scale, and ToRect converts back through those. Equality and hashing
 * cover the scale and all four integers.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics
{
    public readonly struct IntegerPreciseRect
    {
        /// <summary>
        /// Multiplier between Rect coordinates and the stored integers; it is kept so that derived
        /// values and equality use the same scale.
        /// </summary>
        private readonly double _scale;

        private readonly int _x;
        private readonly int _y;
        private readonly int _width;
        private readonly int _height;

        public IntegerPreciseRect(Rect rect, double scale)
        {
            _scale = scale;
            _x = (int)(rect.X * scale);
            _y = (int)(rect.Y * scale);
            // Each value is truncated toward zero on its own, so Right can differ from truncating
            // rect.Right. For example, X 0.5 and Width 0.6 at scale 1 give 0 and 0, so Right is 0,
            // though 1.1 would truncate to 1.
            _width = (int)(rect.Width * scale);
            _height = (int)(rect.Height * scale);
        }

        /// <summary>
        /// Takes already-scaled integers as they are, so the caller must pass the scale those
        /// values were produced with.
        /// </summary>
        public IntegerPreciseRect(int x, int y, int width, int height, double scale)
        {
            _scale = scale;
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public double Scale => _scale;

        public int X => _x;
        public int Y => _y;

        public int Width => _width;
        public int Height => _height;

        public int Left => _x;
        public int Top => _y;

        /// <summary>右（边的坐标值）</summary>
        public int Right => _x + _width;

        /// <summary>下（边的坐标值）</summary>
        public int Bottom => _y + _height;

        public IntegerPreciseDouble GetLeft() => new IntegerPreciseDouble(_x, _scale);
        public IntegerPreciseDouble GetTop() => new IntegerPreciseDouble(_y, _scale);
        public IntegerPreciseDouble GetRight() => new IntegerPreciseDouble(_x + _width, _scale);
        public IntegerPreciseDouble GetBottom() => new IntegerPreciseDouble(_y + _height, _scale);

        public IntegerPrecisePoint TopLeft => new IntegerPrecisePoint(_x, _y, _scale);
        public IntegerPrecisePoint TopRight => new IntegerPrecisePoint(_x + _width, _y, _scale);
        public IntegerPrecisePoint BottomRight => new IntegerPrecisePoint(_x + _width, _y + _height, _scale);
        public IntegerPrecisePoint BottomLeft => new IntegerPrecisePoint(_x, _y + _height, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetX() => new IntegerPreciseDouble(_x, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetY() => new IntegerPreciseDouble(_y, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetWidth() => new IntegerPreciseDouble(_width, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetHeight() => new IntegerPreciseDouble(_height, _scale);

        /// <summary>
        /// Shifts by amounts already in scaled integer units and keeps the size and scale; for
        /// example, X 10 offset by 5 gives 15.
        /// </summary>
        internal IntegerPreciseRect Offset(int offsetX, int offsetY) =>
            new IntegerPreciseRect(X + offsetX, Y + offsetY, Width, Height, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Rect ToRect() => new Rect(GetX().ToDouble(), GetY().ToDouble(), GetWidth().ToDouble(), GetHeight().ToDouble());

        /// <summary>
        /// Compares the scale exactly with ==, so equal integers stored at scales 2 and 2.0000001
        /// are unequal.
        /// </summary>
        public override bool Equals(object? obj) =>
            obj is IntegerPreciseRect integerPreciseRect &&
            _scale == integerPreciseRect._scale &&
            _x == integerPreciseRect._x &&
            _y == integerPreciseRect._y &&
            _width == integerPreciseRect._width &&
            _height == integerPreciseRect._height;

        /// <summary>
        /// Combines the scale and the four integers in field order by multiply-and-add, covering
        /// the same fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1706763614;
            hashCode = hashCode * -1521134295 + _scale.GetHashCode();
            hashCode = hashCode * -1521134295 + _x.GetHashCode();
            hashCode = hashCode * -1521134295 + _y.GetHashCode();
            hashCode = hashCode * -1521134295 + _width.GetHashCode();
            hashCode = hashCode * -1521134295 + _height.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Prints the raw integers first, then the converted Rect in parentheses with invariant
        /// culture, so its values always use a period as the decimal separator.
        /// </summary>
        public override string ToString()
        {
            var rect = ToRect();
            return $"{_x}, {_y}, {_width}, {_height} ({rect.X.ToString(CultureInfo.InvariantCulture)}, {rect.Y.ToString(CultureInfo.InvariantCulture)}, {rect.Width.ToString(CultureInfo.InvariantCulture)}, {rect.Height.ToString(CultureInfo.InvariantCulture)})";
        }

        /// <summary>
        /// The Rect cast calls ToRect, and == and != reuse Equals, so they compare the scale and
        /// all four integers.
        /// </summary>
        public static explicit operator Rect(IntegerPreciseRect point) => point.ToRect();
        public static bool operator ==(IntegerPreciseRect left, IntegerPreciseRect right) => left.Equals(right);
        public static bool operator !=(IntegerPreciseRect left, IntegerPreciseRect right) => !(left == right);
    }
}
