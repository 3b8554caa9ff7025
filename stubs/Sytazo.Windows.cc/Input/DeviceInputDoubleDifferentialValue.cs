// Stand-in for Sytazo.Windows.Input.DeviceInputDoubleDifferentialValue (the maker's WPF library).
using System;
using System.ComponentModel;
using System.Globalization;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// A value that differs by input device (mouse, touch, stylus).
    /// </summary>
    [TypeConverter(typeof(Converter))]
    public sealed class DeviceInputDoubleDifferentialValue
    {
        public DeviceInputDoubleDifferentialValue(double mouse, double touch, double stylus)
        {
            Mouse = mouse;
            Touch = touch;
            Stylus = stylus;
        }

        public DeviceInputDoubleDifferentialValue(double value) : this(value, value, value)
        {
        }

        public double Mouse { get; }

        public double Touch { get; }

        public double Stylus { get; }

        public double Get(DeviceType type) => type switch
        {
            DeviceType.Touch => Touch,
            DeviceType.Stylus => Stylus,
            _ => Mouse
        };

        public static implicit operator DeviceInputDoubleDifferentialValue(double value) => new DeviceInputDoubleDifferentialValue(value);

        private sealed class Converter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

            public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
            {
                var parts = ((string) value).Split(',');
                return new DeviceInputDoubleDifferentialValue(
                    double.Parse(parts[0], CultureInfo.InvariantCulture),
                    double.Parse(parts[1], CultureInfo.InvariantCulture),
                    double.Parse(parts[2], CultureInfo.InvariantCulture));
            }
        }
    }
}
