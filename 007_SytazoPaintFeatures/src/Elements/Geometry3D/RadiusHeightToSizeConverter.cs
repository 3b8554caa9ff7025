using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 在半径、高度与立体尺寸之间转换：X、Z 为直径，Y 为高度。
    /// </summary>
    public class RadiusHeightToSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var radius = System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
            var height = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
            return new Size3D(radius * 2, height, radius * 2);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var size = (Size3D) value;
            return new object[] { size.X / 2, size.Y };
        }
    }
}
