using Sytazo.Paint.Features.Mathematics;

namespace Sytazo.IxvaVex.Tests.PaintFeatures;

public class IntegerPreciseMathTests
{
    [Fact]
    public void ValuesAreTruncatedTowardZeroAtTheirScale()
    {
        Assert.Equal(1.23, new IntegerPreciseDouble(1.239, 100).ToDouble());
        Assert.Equal(-1.23, new IntegerPreciseDouble(-1.239, 100).ToDouble());
        Assert.Equal(123, (int) new IntegerPreciseDouble(1.239, 100));
    }

    [Fact]
    public void EqualityNeedsTheSameScale()
    {
        Assert.True(new IntegerPreciseDouble(1.5, 10) == new IntegerPreciseDouble(15, 10));
        Assert.False(new IntegerPreciseDouble(1.5, 10) == new IntegerPreciseDouble(1.5, 100));
        Assert.NotEqual(new IntegerPreciseDouble(1.5, 10).GetHashCode(), new IntegerPreciseDouble(1.5, 100).GetHashCode());
    }

    [Fact]
    public void ArithmeticNeedsTheSameScaleButComparisonFallsBackToDoubles()
    {
        var a = new IntegerPreciseDouble(1.5, 10);
        var b = new IntegerPreciseDouble(2.25, 100);

        Assert.Throws<ArgumentException>(() => a + b);
        Assert.Throws<ArgumentException>(() => a - b);
        Assert.True(a < b);
        Assert.False(a > b);
        Assert.Equal(4.0, (a + new IntegerPreciseDouble(2.5, 10)).ToDouble());
    }

    [Fact]
    public void DistanceAbsMinAndMaxWorkOnScaledIntegers()
    {
        var one = new IntegerPreciseDouble(1.5, 10);
        var four = new IntegerPreciseDouble(4.0, 10);

        Assert.Equal(2.5, IntegerPreciseMath.Distance(one, four).ToDouble());
        Assert.Equal(2.5, IntegerPreciseMath.Distance(four, one).ToDouble());
        Assert.Equal(1.5, IntegerPreciseMath.Abs(-one).ToDouble());
        Assert.Equal(one, IntegerPreciseMath.Min(one, four));
        Assert.Equal(four, IntegerPreciseMath.Max(one, four));
        // The int comparison tests the sign of the raw value.
        Assert.True(-one < 0);
    }
}
