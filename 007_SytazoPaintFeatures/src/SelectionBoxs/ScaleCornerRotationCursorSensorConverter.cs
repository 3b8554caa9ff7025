using System;
using System.ComponentModel;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 缩放默认支持旋转时光标提示效果的转换
    /// </summary>
    class ScaleCornerRotationCursorSensorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Parsed with the culture argument (invariant when none is given); any value that is
            // not a parsable string throws ArgumentException.
            if (value is string s && double.TryParse(s, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture ?? System.Globalization.CultureInfo.InvariantCulture, out double doubleValue))
            {
                return new ScaleCornerRotationCursorSensor(doubleValue);
            }
            throw new ArgumentException("输入的值不符合规范，需要可以转换为 double ");
        }
    }
}
