/*
 * Wraps an arbitrary setter value, so StyleBuilder can take ints, doubles, other value types and
 * brushes through implicit conversions. Equality compares wrapped values with object.Equals
 * whether the other side is a StyleValue or a raw object, and the hash code follows the wrapped
 * value.
 */
using System;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Xaml
{
    public class StyleValue
    {
        public static StyleValue Null { get; } = new StyleValue(null);
        internal object Value { get; }

        public StyleValue(object value)
        {
            this.Value = value;
        }

        /// <summary>
        /// other is typed object, so this uses the (StyleValue, object) operator; new
        /// StyleValue(5).Equals(5) is true.
        /// </summary>
        public override bool Equals(object other) => this == other;

        public override int GetHashCode() => this.Value?.GetHashCode() ?? 0;

        /// <summary>
        /// Equals(this, Null) compares wrapped values, so any instance holding null prints
        /// StyleValue.Null, while new StyleValue(3) prints StyleValue(3).
        /// </summary>
        public override string ToString() =>
            Equals(this, Null) ?
                       "StyleValue.Null" :
                       $"{nameof(StyleValue)}({this.Value})";

        /// <summary>
        /// A null reference counts as wrapping null, so (StyleValue)null == StyleValue.Null is
        /// true.
        /// </summary>
        public static bool operator ==(StyleValue left, StyleValue right) => Equals(left?.Value, right?.Value);

        public static bool operator !=(StyleValue left, StyleValue right) => !(left == right);

        /// <summary>
        /// A StyleValue on the right goes to the typed operator; otherwise the wrapped value is
        /// compared with the raw object.
        /// </summary>
        public static bool operator ==(StyleValue left, object right)
        {
            if (right is StyleValue sv) return left == sv;

            if (left == null) return right == null;

            return Equals(left.Value, right);
        }

        public static bool operator !=(StyleValue left, object right) => !(left == right);

        public static bool operator ==(object left, StyleValue right) => right == left;

        public static bool operator !=(object left, StyleValue right) => !(left == right);

        /// <summary>
        /// Boxes value types that lack their own overload, such as bool or enums, while int and
        /// double pick the more specific conversions below. Strings and reference types other than
        /// Brush need new StyleValue(...).
        /// </summary>
        public static implicit operator StyleValue(ValueType value)
        {
            return new StyleValue(value);
        }

        public static implicit operator StyleValue(int @int)
        {
            return new StyleValue(@int);
        }

        public static implicit operator StyleValue(double @double)
        {
            return new StyleValue(@double);
        }

        public static implicit operator StyleValue(Brush brush)
        {
            return new StyleValue(brush);
        }
    }
}
