/*
 * Stores a real number as an integer count of 1/scale steps, together with its scale, so values of
 * one scale add, subtract and compare exactly as integers. Between different scales, arithmetic
 * throws, ordering compares doubles, and equality is false.
 */
using System;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Features.Mathematics
{
    public readonly struct IntegerPreciseDouble
    {
        private readonly double _scale;
        private readonly int _value;

        public IntegerPreciseDouble(double value, double scale)
        {
            _scale = scale;
            // The cast truncates toward zero: 1.239 at scale 100 stores 123 (1.23), and -1.239
            // stores -123.
            _value = (int) (value * scale);
        }

        public IntegerPreciseDouble(int value, double scale)
        {
            _scale = scale;
            _value = value;
        }

        public double Scale => _scale;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public double ToDouble() => _value / Scale;

        public override bool Equals(object obj)
        {
            // Values of different scales are never equal, even for the same number: 1 at scale 10
            // stores 10, at scale 100 stores 100. == follows this rule.
            return obj is IntegerPreciseDouble other && _scale == other._scale &&
                   _value == other._value;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -1969771525;
                hashCode = (hashCode * -1521134295) + _scale.GetHashCode();
                hashCode = (hashCode * -1521134295) + _value.GetHashCode();
                return hashCode;
            }
        }

        public override string ToString() => $"{_value} ({ToDouble().ToString(System.Globalization.CultureInfo.InvariantCulture)})";

        /// <summary>
        /// Yields the raw scaled integer, not the number: 1.5 at scale 100 casts to 150, while the
        /// double cast gives 1.5.
        /// </summary>
        public static explicit operator int(IntegerPreciseDouble value) => value._value;

        public static explicit operator double(IntegerPreciseDouble value) => value.ToDouble();

        public static IntegerPreciseDouble operator +(IntegerPreciseDouble left, IntegerPreciseDouble right)
        {
            // Both operands must share a scale or an ArgumentException is thrown; the result keeps
            // that scale.
            if (left._scale != right._scale)
                throw new ArgumentException("只有倍数相等的两个 TolerancePreciseDouble 才可以进行加法运算。");
            return new IntegerPreciseDouble(left._value + right._value, left._scale);
        }

        public static IntegerPreciseDouble operator -(IntegerPreciseDouble left, IntegerPreciseDouble right)
        {
            if (left._scale != right._scale)
                throw new ArgumentException("只有倍数相等的两个 TolerancePreciseDouble 才可以进行加法运算。");
            return new IntegerPreciseDouble(left._value - right._value, left._scale);
        }

        public static IntegerPreciseDouble operator -(IntegerPreciseDouble value) =>
            new IntegerPreciseDouble(-value._value, value._scale);

        /// <summary>
        /// Compares the raw integer, so comparing with 0 is a sign test at any scale, but other
        /// ints are in scaled units.
        /// </summary>
        public static bool operator >(IntegerPreciseDouble left, int right) => left._value > right;
        public static bool operator <(IntegerPreciseDouble left, int right) => left._value < right;

        /// <summary>
        /// Different scales fall back to comparing the doubles, unlike Equals.
        /// </summary>
        public static bool operator >(IntegerPreciseDouble left, IntegerPreciseDouble right) =>
            left._scale == right._scale ? left._value > right._value : left.ToDouble() > right.ToDouble();

        public static bool operator <(IntegerPreciseDouble left, IntegerPreciseDouble right) =>
            left._scale == right._scale ? left._value < right._value : left.ToDouble() < right.ToDouble();

        public static bool operator ==(IntegerPreciseDouble left, IntegerPreciseDouble right) => left.Equals(right);
        public static bool operator !=(IntegerPreciseDouble left, IntegerPreciseDouble right) => !(left == right);
    }
}
