// Stand-in for Sytazo.Storage.DoubleRangeCheckerAttribute (the maker's storage library): valid range of a stored double.
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DoubleRangeCheckerAttribute : Attribute
    {
        public double Minimum { get; set; } = double.MinValue;

        public double Maximun { get; set; } = double.MaxValue;
    }
}
