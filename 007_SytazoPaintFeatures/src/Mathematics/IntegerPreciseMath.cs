/*
 * Distance, absolute value, minimum and maximum for IntegerPreciseDouble, built on its operators.
 */
namespace Sytazo.Paint.Features.Mathematics
{
    public static class IntegerPreciseMath
    {
        public static IntegerPreciseDouble Distance(IntegerPreciseDouble left, IntegerPreciseDouble right)
        {
            // Subtraction throws ArgumentException when the two scales differ.
            var result = left - right;
            return result > 0 ? result : -result;
        }

        public static IntegerPreciseDouble Abs(IntegerPreciseDouble value)
        {
            return value > 0 ? value : -value;
        }

        public static IntegerPreciseDouble Min(IntegerPreciseDouble left, IntegerPreciseDouble right)
        {
            // On a tie, both Min and Max return right.
            return left < right ? left : right;
        }

        public static IntegerPreciseDouble Max(IntegerPreciseDouble left, IntegerPreciseDouble right)
        {
            return left > right ? left : right;
        }
    }
}
