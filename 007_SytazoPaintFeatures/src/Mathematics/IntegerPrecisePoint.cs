/*
 * Pairs two truncated integer coordinates with one shared scale, as the two-dimensional form of
 * IntegerPreciseDouble. X and Y expose the raw integers, GetX and GetY wrap them as
 * IntegerPreciseDouble, and ToPoint converts back.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace Sytazo.Paint.Features.Mathematics
{
    public readonly struct IntegerPrecisePoint
    {
        private readonly double _scale;
        private readonly int _x;
        private readonly int _y;

        public IntegerPrecisePoint(Point point, double scale)
        {
            _scale = scale;
            // Each coordinate truncates toward zero: (1.25, -0.75) at scale 10 stores (12, -7),
            // and ToPoint gives (1.2, -0.7).
            _x = (int) (point.X * scale);
            _y = (int) (point.Y * scale);
        }

        public IntegerPrecisePoint(int x, int y, double scale)
        {
            _scale = scale;
            _x = x;
            _y = y;
        }

        public double Scale => _scale;
        public int X => _x;
        public int Y => _y;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetX() => new IntegerPreciseDouble(_x, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IntegerPreciseDouble GetY() => new IntegerPreciseDouble(_y, _scale);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Point ToPoint() => new Point(GetX().ToDouble(), GetY().ToDouble());

        /// <summary>
        /// Equal only with the same scale and the same raw X and Y; == and != use this rule.
        /// </summary>
        public override bool Equals(object obj) => obj is IntegerPrecisePoint other && _scale == other._scale &&
                                                   _x == other._x && _y == other._y;

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 498433907;
                hashCode = (hashCode * -1521134295) + _scale.GetHashCode();
                hashCode = (hashCode * -1521134295) + _x.GetHashCode();
                hashCode = (hashCode * -1521134295) + _y.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Prints the raw integers and then the converted coordinates, e.g. "12, -7 (1.2, -0.7)",
        /// using the invariant culture.
        /// </summary>
        public override string ToString() => $"{_x}, {_y} ({ToPoint().X.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {ToPoint().Y.ToString(System.Globalization.CultureInfo.InvariantCulture)})";
        /// <summary>
        /// The explicit cast to Point is ToPoint, so the truncation from construction carries over.
        /// </summary>
        public static explicit operator Point(IntegerPrecisePoint point) => point.ToPoint();
        public static bool operator ==(IntegerPrecisePoint left, IntegerPrecisePoint right) => left.Equals(right);
        public static bool operator !=(IntegerPrecisePoint left, IntegerPrecisePoint right) => !(left == right);
    }
}
